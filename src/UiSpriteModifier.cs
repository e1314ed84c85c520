/*
 * Applies the same frame-by-frame size easing to a UISprite's width and height. Update uses
 * uiSprite with no lookup, so SetUiSprite must run before Activate or Deactivate; it also seeds
 * the float sizes that the easing continues from.
 */
using UnityEngine;

public class UiSpriteModifier : MonoBehaviour
{
    private enum Action
    {
        ACTIVATE = 0,
        DEACTIVATE = 1,
        FINISHED = 2
    }

    private Action action = Action.FINISHED;

    private UISprite uiSprite;

    private float deactivateWidth;
    private float deactivateHeight;
    private float deactivateSpeed;
    private float deactivateAccuracy;

    private float activateWidth;
    private float activateHeight;
    private float activateSpeed;
    private float activateAccuracy;

    /// <summary>
    /// These persist across runs: Activate and Deactivate do not reread the sprite, so a new
    /// animation starts from where the last one, or StopModifying, left them.
    /// </summary>
    private float realWidth;
    private float realHeight;

    public UiSpriteModifier SetUiSprite(UISprite uiSprite)
    {
        this.uiSprite = uiSprite;

        realWidth = this.uiSprite.width;
        realHeight = this.uiSprite.height;

        return this;
    }


	private void Update()
	{
		if (action != Action.FINISHED)
		{
			if (action == Action.DEACTIVATE)
			{
				realWidth -= (realWidth - deactivateWidth) * Time.deltaTime * deactivateSpeed;
                realHeight -= (realHeight - deactivateHeight) * Time.deltaTime * deactivateSpeed;
				
				uiSprite.width = (int)realWidth;
				uiSprite.height = (int)realHeight;
				
				if (realWidth <= (deactivateWidth + deactivateAccuracy))
				{
					action = Action.FINISHED;
				}
			}
			else if (action == Action.ACTIVATE)
			{
				// Grows by activateSpeed*deltaTime of the remaining gap: width 50 toward 150 at
				// speed 4 and 0.025 s adds 10 to reach 60.
				realWidth += (activateWidth - realWidth) * Time.deltaTime * activateSpeed;
                realHeight += (activateHeight - realHeight) * Time.deltaTime * activateSpeed;
				
				uiSprite.width = (int)realWidth;
				uiSprite.height = (int)realHeight;
				
				// Completion checks the width alone, against the target minus the tolerance.
				if (realWidth >= (activateWidth - activateAccuracy))
				{
					action = Action.FINISHED;
				}
			}
		}
	}


    public void Activate(float activateWidth, float activateHeight, float activateSpeed, float activateAccuracy)
    {
        this.activateWidth = activateWidth;
        this.activateHeight = activateHeight;
		this.activateSpeed = activateSpeed;
        this.activateAccuracy = activateAccuracy > 2f ? activateAccuracy : 3f;
        
		action = Action.ACTIVATE;
    }

    public void Deactivate(float deactivateWidth, float deactivateHeight, float deactivateSpeed, float deactivateAccuracy)
    {
        this.deactivateWidth = deactivateWidth;
        this.deactivateHeight = deactivateHeight;
        this.deactivateSpeed = deactivateSpeed;
        // Tolerances of 2 or less are replaced by 3, so a request for 0 still lets the asymptotic
        // easing finish.
        this.deactivateAccuracy = deactivateAccuracy > 2f ? deactivateAccuracy : 3f;

		action = Action.DEACTIVATE;
    }


	public void StopModifying()
	{
		// Freezes the sprite at its current size without snapping to a target.
		action = Action.FINISHED;
	}


	public bool IfFinished()
	{
		return action == Action.FINISHED;
	}

    private Transform hashTransform;
    public Transform GetTransform()
    {
        if (hashTransform == null)
            hashTransform = transform;
        return hashTransform;
    }

	
}
