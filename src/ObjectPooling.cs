/*
 * Keeps inactive copies of prefabs for reuse, with one list per source prefab. Awake registers the
 * component as the shared instance. The static S_ helpers go through that instance, or fall back
 * to plain Instantiate and Destroy when there is none. GetObjFromPool hands out the first inactive
 * copy in a prefab's list or makes a new one. ReturnObjToPool deactivates a copy and parks it
 * under the pool's transform, and Start can pre-fill lists over several frames.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ObjectPooling : MonoBehaviour {
	
	[System.Serializable]
	public class PrePool
	{
		public GameObject prefab;
		public List<GameObject> list;
		public int number = 3;
	}
	
	public PrePool[] prePoolObjects;

	public Dictionary<GameObject, List<GameObject>> prefabPool;
	/// <summary>
	/// Counts distinct prefab keys; it is raised only when a new key is added in GetObjFromPool or
	/// AsyncGeneratePool.
	/// </summary>
	public int poolTypes = 0;
	
	protected static ObjectPooling objPooling = null;
	
	public static GameObject S_GetObjFromPool(GameObject prefab)
	{
		if(objPooling == null)
			return GameObject.Instantiate(prefab) as GameObject;
		return objPooling.GetObjFromPool(prefab);
	}
	
	public static void S_ReturnObjToPool(GameObject go, bool checkHasList = false)
	{
		if(objPooling == null)
		{
			Destroy(go);
			return;
		}
		objPooling.ReturnObjToPool(go, checkHasList);
	}
	
	/// <summary>
	/// With checkHasList true, an object found in no list is destroyed rather than parked. With it
	/// false, any object is parked without a lookup.
	/// </summary>
	public void ReturnObjToPool(GameObject go, bool checkHasList = false)
	{
		if(checkHasList && prefabPool != null)
		{
			foreach(KeyValuePair<GameObject, List<GameObject>> entry in prefabPool)
			{
				if(entry.Value != null && entry.Value.Contains(go))
				{
					checkHasList = false;
					break;
				}
			}
		}
		
		if(checkHasList || prefabPool == null)
		{
			Destroy(go);
			return;			
		}
		
		go.SetActive(false);
		go.transform.position = new Vector3(-500f, -500f, -500f);
		go.transform.parent = gameObject.transform;
	}
		
	public GameObject GetObjFromPool(GameObject prefab)
	{
		if(prefab == null)	return null;

		if(prefabPool == null)	prefabPool = new Dictionary<GameObject, List<GameObject>>();
		GameObject go = null;
		List<GameObject> pool = null;
		prefabPool.TryGetValue(prefab, out pool);
		// On the first request for a prefab, the new copy goes into a fresh list while still
		// active, so it counts as handed out until it is returned.
		if(pool == null)
		{
			pool = new List<GameObject>();
			go = GameObject.Instantiate(prefab) as GameObject;
			
			pool.Add(go);
			prefabPool.Add(prefab, pool);
			poolTypes++;
			return go;
		}
		for(int i = 0; i < pool.Count; i++)
		{
			// A copy counts as free only by activeSelf, so it becomes reusable once deactivated.
			// Null entries left by destroyed copies are skipped.
			if(pool[i] != null && !pool[i].activeSelf)
			{
				pool[i].SetActive(true);
				pool[i].transform.localScale = prefab.transform.localScale;
				pool[i].transform.parent = null;
				return pool[i];
			}
		}
		if(go == null)
		{
			go = GameObject.Instantiate(prefab) as GameObject;
			pool.Add(go);
			go.SetActive(true);
		}
		return go;
	}
	
	void OnDestroy()
	{
		if(objPooling == this)	objPooling = null;
	}
	
	void Awake()
	{
		objPooling = this;
		prefabPool = new Dictionary<GameObject, List<GameObject>>();
	}
	
	void Start () 
	{
		if(prePoolObjects != null && prePoolObjects.Length > 0)
			StartCoroutine(AsyncGeneratePool());
	}
	
	protected IEnumerator AsyncGeneratePool()
	{
		if(prefabPool == null)	prefabPool = new Dictionary<GameObject, List<GameObject>>();
		if(prePoolObjects != null)
		{
			Vector3 pos = new Vector3(-500f, -500f, -500f);
			for(int i = 0; i < prePoolObjects.Length; i++)
			{
				List<GameObject> batch = new List<GameObject>();
				GameObject prefab = prePoolObjects[i].prefab;
				int count = prePoolObjects[i].number;
				while(count > 0)
				{
					count--;
					GameObject go = GameObject.Instantiate(prefab, pos, Quaternion.identity) as GameObject;
					go.SetActive(false);
					go.transform.parent = transform;
					batch.Add(go);
					// Yielding after each copy spreads instantiation over frames, one object per
					// frame.
					yield return null;
				}
				
				List<GameObject> existingPool = null;
				// A list that GetObjFromPool created while this coroutine was waiting is extended
				// rather than replaced.
				prefabPool.TryGetValue(prefab, out existingPool);
				if(existingPool != null)	existingPool.AddRange(batch);
				else				prefabPool.Add(prefab, batch);
				if(existingPool == null)	poolTypes++;
			}
		}
		yield return null;
	}
}
