/*
 * Plays a random footstep in StepSound, and in ClosedCurtain plays the applause sound and then
 * calls GameManager.instance.OpenLevelInOrder.
 */
using UnityEngine;

public class AnimationTrigger : MonoBehaviour
{
    public void StepSound()
    {
        AudioManager.instance.PlayRun();
    }

    public void ClosedCurtain()
    {
        AudioManager.instance.Play("Applause");
        GameManager.instance.OpenLevelInOrder();
    }
}
