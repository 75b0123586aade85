/*
 * On each physics step, sets local z to midZ plus zRange times world y over screenHeight, so y 9.6
 * gives 0.075.
 */
using UnityEngine;

public class ZOrderAdjuster : MonoBehaviour {
  public float midZ = 0.05f;
  public float zRange = 0.05f;
  public float screenHeight = 19.2f;

  void Start() {

  }
	
  void FixedUpdate () {
    Vector3 tempPos = transform.localPosition;
    tempPos.z = midZ + zRange*transform.position.y/screenHeight;
    transform.localPosition = tempPos;
  }
}
