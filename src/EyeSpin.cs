/*
 * Turns the object about its z axis in ticks: every myTickTime seconds it jumps tickDistance +
 * overshoot degrees, then overshootTime later rotates back by overshoot. With the defaults that is
 * 13° forward then 3° back, a net 10° per tick, and currentRotation accumulates the same net
 * angle.
 */
using UnityEngine;

public class EyeSpin : MonoBehaviour {
    public float myTickTime = 1;
    public float tickDistance = 10;
    public float overshoot = 3;
    public float tickSpeed = 0.2f;
    public float overshootTime = 0.1f;
    private float currentRotation = 0;

    private void Start() {
        InvokeRepeating ("PullTick", myTickTime, myTickTime);
    }

    private void PullTick() {
        currentRotation += tickDistance;
        
        currentRotation += overshoot;
        transform.RotateAround(transform.position, new Vector3(0, 0, 1), tickDistance + overshoot);
        Invoke ("CorrectOvershoot", overshootTime);
    }

    private void CorrectOvershoot() {
        currentRotation -= overshoot;
        transform.RotateAround(transform.position, new Vector3(0, 0, 1), -overshoot);
    }

    private void Update() {
        float newRot = Mathf.Lerp (transform.eulerAngles.z, currentRotation, tickSpeed);
        if (newRot >= 360) {
            currentRotation -= 360;
            newRot -= 360;
        }
        if (newRot < 0) {
            currentRotation += 360;
            newRot += 360;
        }
    }

}
