/*
 * Plays a one-shot effect on the object and then removes it or returns it to the pool. Awake sets
 * the particle renderer's sorting and keeps a copy of the starting timer. Start fires the "Boom"
 * trigger, may flip the sprite and may start child animations at random points. Update counts the
 * timer down. Unity calls OnEnable before Start, so hasStarted stops the first enable from running
 * this setup twice; later enables of a pooled object reset the timer and replay it.
 */
using UnityEngine;

public class ExplosionController : MonoBehaviour {

	public ParticleSystem ps;
	public bool objPooling = false;
	public bool animRandomStart = false;
	public Animator[] childAnims;
	public bool uiLayer = false;

	public float timer = 1;
	public bool dieOnTimer = true;
	protected bool hasStarted = false;
	public bool randomFlip = true;
	public bool useMoveTimeScale = true;
	public int sortingOrder = 600;
	protected float startTimer = 1;

	private void OnEnable() {
		if ( ! hasStarted || ! objPooling)
			return;
		timer = startTimer;
		Animator animator = GetComponent<Animator>();
		if(animator != null)
			animator.SetTrigger("Boom");
		
		//randomly flip the sprite when re-spawning from object pooling 
		if(randomFlip){
			if (Random.Range(0f, 1f) > 0.5f){
				Vector3 s = transform.localScale;
				s.x *= -1;
				transform.localScale = s;
			}
		} 

		if(animRandomStart){
			childAnims = GetComponentsInChildren<Animator>();
			foreach(var anim in childAnims)
				anim.Play(0,0, Random.Range(0f,1f));
		}
	}


	private void Awake() {
		if (ps != null) {
			ps.GetComponent<Renderer>().sortingOrder = sortingOrder;
			if(uiLayer)
				ps.GetComponent<Renderer>().sortingLayerName = "UI";
		}
		// startTimer keeps the inspector value so that each pooled reuse counts down from it
		// again, not from the negative value left behind.
		startTimer = timer;
	}

	// Use this for initialization
	void Start () {
		Animator animator = GetComponent<Animator>();
		if(animator != null)
			animator.SetTrigger("Boom");

		if(randomFlip){
			if (Random.Range(0f, 1f) > 0.5f){
				Vector3 s = transform.localScale;
				s.x *= -1;
				transform.localScale = s;
			}
		}

		if(animRandomStart){
			childAnims = GetComponentsInChildren<Animator>();
			foreach(var anim in childAnims)
				anim.Play(0,0, Random.Range(0f,1f));
		}

		hasStarted = true;
	}

	// Update is called once per frame
	void Update () {
		
		if(childAnims != null)
			foreach(var anim in childAnims)
				anim.speed = GlobalSettings.moveTimescale;//update the anim time scale

		
		// With objPooling set, the countdown runs even when dieOnTimer is false. With the move
		// time scale in use, a timer of 1 and a moveTimescale of 0.5 last 2 seconds, and a scale
		// of 0 holds the effect in place.
		if (dieOnTimer || objPooling) {
			if (useMoveTimeScale)
				timer -= Time.deltaTime * GlobalSettings.moveTimescale;
			else
				timer -= Time.deltaTime;

			if (timer < 0) {
				if (objPooling) {
					ObjectPooling.S_ReturnObjToPool(gameObject, false);
				} else {
					Destroy(gameObject);
				}
			}
		}

	}
}
