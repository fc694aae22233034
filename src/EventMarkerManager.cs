/*
 * Draws one marker per choreography event on a horizontal strip, placed by time and colored by
 * event. SetUpBasics must supply the clip length before SetMarkers, which discards the previous
 * markers and builds the full set again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class EventMarkerManager : MonoBehaviour {
    private float maxTime;
    public GameObject prf_marker;

    private RectTransform rect;

    private void Awake() {
        rect = GetComponent<RectTransform> ();
    }

    public void SetUpBasics(float inMaxTime) {
        maxTime = inMaxTime;
    }

    public void SetMarkers(List<Choreograph.Event> events, string targetName) {
        foreach (Transform child in GetComponentsInChildren<Transform>()) {
            if (child.gameObject != this.gameObject) {
                // GetComponentsInChildren includes this object itself, hence the check; old
                // markers linger 0.01 s alongside the new ones.
                Destroy (child.gameObject, 0.01f);
            }
        }

        for (int i = 0; i < events.Count; i++) {
            GameObject newMarker = Instantiate (prf_marker);
            newMarker.transform.SetParent (this.transform);
            newMarker.GetComponent<Image>().color = events [i].color;
            newMarker.transform.localScale = new Vector3 (1, 0.5f, 1);

            // Time maps to an offset from -width/2 to +width/2; with maxTime 120, time 30 and
            // width 800 the offset is (0.25 - 0.5) * 800 = -200.
            float posX = (events [i].time) / maxTime - 0.5f;
            posX *= rect.rect.width;

            float posY = 0.0f;
            // Action events sit half a height below and sprite events half a height above; other
            // targets' events are pushed out to 1.25 heights and greyed.
            if (events[i].sprite == "") {
                posY = -0.5f * rect.rect.height;
            } else {
                posY = 0.5f * rect.rect.height;
            }


            if (events [i].target != targetName) {
                posY *= 2.5f;
                newMarker.GetComponent<Image> ().color = new Color (0.7f, 0.7f, 0.7f);
            }
            newMarker.GetComponent<RectTransform>().anchoredPosition = new Vector2 (posX, posY);
        }
    }

    private void Update() {
    }
}
