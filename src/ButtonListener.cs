/*
 * Relays BuildingButton state names to the parent's Animator. Each reported state first clears all
 * animator parameters to their defaults, then sets the trigger of that name. Awake throws if the
 * same object has no BuildingButton.
 */
using System;
using UnityEngine;

public class ButtonListener : MonoBehaviour
{
    private BuildingButton btn;

    private void Awake()
    {
        btn = GetComponent<BuildingButton>();
        if (btn)
        {
            btn.onStateChange += SetParentAnimatorTrigger;
        }
        else
        {
            throw new Exception("Unable to find the " + typeof (BuildingButton) + " Component for " + this + "!");
        }
    }

    private void SetParentAnimatorTrigger(string triggerName)
    {
        // Any exception, such as a missing parent or Animator, is swallowed and the trigger is
        // skipped.
        try
        {
            var animator = transform.parent.GetComponent<Animator>();
            ResetParameters(animator);

            animator.SetTrigger(triggerName);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Resets every parameter first, so only the newly set trigger is pending and earlier float,
    /// int and bool values no longer steer transitions.
    /// </summary>
    private void ResetParameters(Animator animator)
    {
        foreach (var animatorControllerParameter in animator.parameters)
        {
            switch (animatorControllerParameter.type)
            {
                case AnimatorControllerParameterType.Float:
                    animator.SetFloat(animatorControllerParameter.name, animatorControllerParameter.defaultFloat);
                    break;

                case AnimatorControllerParameterType.Int:
                    animator.SetInteger(animatorControllerParameter.name, animatorControllerParameter.defaultInt);
                    break;

                case AnimatorControllerParameterType.Bool:
                    animator.SetBool(animatorControllerParameter.name, animatorControllerParameter.defaultBool);
                    break;

                case AnimatorControllerParameterType.Trigger:
                    animator.ResetTrigger(animatorControllerParameter.name);
                    break;
            }
        }
    }
}
