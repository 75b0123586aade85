/*
 * On wake, hands the static found flag and this object to the agent's retain call, then calls the
 * analytics Instance accessor.
 */
using UnityEngine;

public class LocalyticsAnalyticsListener : MonoBehaviour {
  static private bool _instanceFound = false;

  void Awake() {
    // singleton!!!!!!!
    LocalyticsAnalyticsAgent.RetainGameObject(ref _instanceFound, gameObject, GetType().ToString());
    LocalyticsAnalytics.Instance();
  }
}
