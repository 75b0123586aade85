/*
 * Shows player health as a row of heart sprites: sprites[0] for each point of
 * PlayerBoatMovement.s_health and sprites[1] for the rest. Awake clones firstHeart into a row of
 * three along the interval offsets. Update sets the sprites only when health changes and adds
 * hearts if health is larger than the row.
 */
using UnityEngine;
using System.Collections.Generic;

public class HeartContainer : MonoBehaviour {
	public float intervalX = 1.8f;
	public float intervalY;
	
	public SpriteRenderer firstHeart;
	
	public Sprite[] sprites;
	
	protected List<SpriteRenderer> currList;
	protected int currHeart;
	
	// Use this for initialization
	void Awake ()
	{
		currList = new List<SpriteRenderer>();
		currList.Add(firstHeart);
		
		Vector3 pos;
		
		for(int i = currList.Count; i < 3; ++i)
		{
			pos = firstHeart.transform.position;
			pos.x += i * intervalX;
			pos.y += i * intervalY;
			GameObject heart = GameObject.Instantiate(firstHeart.gameObject, pos, firstHeart.transform.rotation) as GameObject;
			
			currList.Add(heart.GetComponent<SpriteRenderer>());
			heart.transform.parent = transform;
		}
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		UpdateHeartNum();
	}
	
	protected void UpdateHeartNum()
	{
		if(currHeart == PlayerBoatMovement.s_health)
			return;
		
		int targetHeart = PlayerBoatMovement.s_health;
		
		// Hearts are only ever added, so a drop in health leaves the extra hearts shown with
		// sprites[1].
		if(targetHeart > currList.Count)
		{
			Vector3 pos;
			
			for(int i = currList.Count; i < targetHeart; ++i)
			{
				pos = firstHeart.transform.position;
				pos.x += i * intervalX;
				pos.y += i * intervalY;
				GameObject heart = GameObject.Instantiate(firstHeart.gameObject, pos, firstHeart.transform.rotation) as GameObject;
				
				currList.Add(heart.GetComponent<SpriteRenderer>());
				heart.transform.parent = transform;
			}
		}
		
		// With health 2 and three hearts, the first two get sprites[0] and the third gets
		// sprites[1].
		for(int i = 0; i < currList.Count; ++i)
		{
			if(i < targetHeart)
			{
				currList[i].sprite = sprites[0];
			}
			else
			{
				currList[i].sprite = sprites[1];
			}
		}
		
		currHeart = targetHeart;
	}
}
