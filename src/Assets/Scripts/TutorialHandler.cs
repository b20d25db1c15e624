/*
 * Runs Start as a coroutine that shows the slingshot gizmo's canvas and hides it again once the
 * avatar reports Jumped.
 */
using UnityEngine;
using System.Collections;

public class TutorialHandler : MonoBehaviour
{
    public GameObject StartSlingshotRefGizmo;

    /// <summary>
    /// Shows the slingshot gizmo until the avatar jumps
    /// </summary>
    IEnumerator Start()
    {
        // The true argument lets the search also find a canvas on an inactive child.
        Canvas gizmoCanvas = StartSlingshotRefGizmo.GetComponentInChildren<Canvas>(true);
        gizmoCanvas.enabled = true;

        AvatarController avatar = FindObjectOfType<AvatarController>();
        // With no avatar in the scene the loop never waits, and the gizmo is hidden in the same
        // frame it was shown.
        while (avatar != null && !avatar.Jumped)
        {
            yield return null;
        }

        gizmoCanvas.enabled = false;
    }
}
