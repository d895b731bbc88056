/*
 * While doit is set, swings two transforms about their z axes, the left toward 90 degrees and the
 * right toward -90, easing each frame and snapping both once the left is within a degree.
 */
using UnityEngine;
using DG.Tweening;

public class PhotoScene : MonoBehaviour
{
    public Transform left_part;
    public Transform right_part;

    public bool doit = false;
    void Update()
    {
        if (doit)
        {
            // Each frame closes a share of the remaining gap (about 1.2% at 60 fps), so the turn
            // slows near the target.
            left_part.localEulerAngles = new Vector3(left_part.localEulerAngles.x, left_part.localEulerAngles.y, Mathf.Lerp(left_part.localEulerAngles.z, 90f, Time.deltaTime * .7f));
            right_part.localEulerAngles = new Vector3(right_part.localEulerAngles.x, right_part.localEulerAngles.y, Mathf.LerpAngle(right_part.localEulerAngles.z, -90f, Time.deltaTime * .7f));
            // Only the left angle is checked, and both snap together because the easing alone
            // never quite reaches 90.
            if (left_part.localEulerAngles.z >= 89)
            {
                left_part.localEulerAngles = new Vector3(left_part.localEulerAngles.x, left_part.localEulerAngles.y, 90);
                right_part.localEulerAngles = new Vector3(right_part.localEulerAngles.x, right_part.localEulerAngles.y, -90);
            }
        }
    }
}
