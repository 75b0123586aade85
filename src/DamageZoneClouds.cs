/*
 * Fades a cloud sprite out while an activated ShieldBubble is inside this trigger, and fades it
 * back in when the shield leaves; once the collider is disabled, Update requests a fade-in every
 * frame.
 */
using UnityEngine;

public class DamageZoneClouds : MonoBehaviour {
	public FadeMeInOut spriteFMIO;

	protected Collider2D col;
	protected ShieldBubble sb;

	// Use this for initialization
	void Start () {
		col = GetComponent< Collider2D >();
	}
	
	// Update is called once per frame
	void Update () {
		if( col != null && !col.enabled
				&& spriteFMIO != null ) {
				spriteFMIO.FadeIn( 0.5f );
		}
	}

	protected void OnTriggerEnter2D( Collider2D other ) {
		sb = other.GetComponent< ShieldBubble >();
		// Only activated shields count, so a shield that enters while inactive never fades the
		// cloud out.
		if( sb == null || !sb.GetIsActivated() ) {
			return;
		} else {
			if( spriteFMIO != null ) {
				spriteFMIO.FadeOut( 0.2f );
			}
		}
	}

	protected void OnTriggerExit2D( Collider2D other ) {
		sb = other.GetComponent< ShieldBubble >();
		if( sb == null || !sb.GetIsActivated() ) {
			return;
		} else {
			if( spriteFMIO != null ) {
				spriteFMIO.FadeIn( 0.5f );
			}
			sb = null;
		}
	}
}
