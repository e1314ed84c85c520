/*
 * Animates a RectTransform's sizeDelta toward a target width and height over frames, as a small
 * state machine of activate, deactivate and finished. Activate or Deactivate stores the target,
 * speed and tolerance and sets the state. Update then eases the float sizes each frame and writes
 * them as whole numbers until the width comes within tolerance. SetUiSprite may choose the
 * RectTransform beforehand; otherwise Update takes this object's own on first use.
 */
using UnityEngine;

public class RectTransformModifier : MonoBehaviour
{
    private enum Action
    {
        ACTIVATE = 0,
        DEACTIVATE = 1,
        FINISHED = 2
    }

    private Action action = Action.FINISHED;

    private RectTransform rectTransform;

    private float deactivateWidth;
    private float deactivateHeight;
    private float deactivateSpeed;
    private float deactivateAccuracy;

    private float activateWidth;
    private float activateHeight;
    private float activateSpeed;
    private float activateAccuracy;

    /// <summary>
    /// Float copies of the size; keeping them unrounded lets small per-frame steps add up though
    /// only truncated values are written.
    /// </summary>
    private float realWidth;
    private float realHeight;

    public RectTransformModifier SetUiSprite(RectTransform rectTransform)
    {
        this.rectTransform = rectTransform;

        realWidth = this.rectTransform.sizeDelta.x;
        realHeight = this.rectTransform.sizeDelta.y;

        return this;
    }


	private void Update()
	{
		if (action != Action.FINISHED)
		{
            // The lazy lookup lets a caller skip SetUiSprite; the float sizes are then seeded from
            // the current sizeDelta.
            if (rectTransform == null)
            {
                rectTransform = GetComponent<RectTransform>();

                realWidth = rectTransform.sizeDelta.x;
                realHeight = rectTransform.sizeDelta.y;
            }

			if (action == Action.DEACTIVATE)
			{
				// Each frame closes the fraction deactivateSpeed*deltaTime of the gap: width 100
				// toward 0 at speed 5 and 0.02 s drops by 10 to 90.
				realWidth -= (realWidth - deactivateWidth) * Time.deltaTime * deactivateSpeed;
                realHeight -= (realHeight - deactivateHeight) * Time.deltaTime * deactivateSpeed;

                rectTransform.sizeDelta = new Vector2((int)realWidth, (int)realHeight);
				
				// Only the width decides completion; with tolerance 3 and target 0 it stops at
				// width 3 or less, near the target rather than on it.
				if (realWidth <= (deactivateWidth + deactivateAccuracy))
				{
					action = Action.FINISHED;
				}
			}
			else if (action == Action.ACTIVATE)
			{
                realWidth += (activateWidth - realWidth) * Time.deltaTime * activateSpeed;
                realHeight += (activateHeight - realHeight) * Time.deltaTime * activateSpeed;

                rectTransform.sizeDelta = new Vector2((int)realWidth, (int)realHeight);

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
        // Tolerances of 2 or less become 3.
        this.activateAccuracy = activateAccuracy > 2f ? activateAccuracy : 3f;
        
		action = Action.ACTIVATE;
    }

    public void Deactivate(float deactivateWidth, float deactivateHeight, float deactivateSpeed, float deactivateAccuracy)
    {
        this.deactivateWidth = deactivateWidth;
        this.deactivateHeight = deactivateHeight;
        this.deactivateSpeed = deactivateSpeed;
        this.deactivateAccuracy = deactivateAccuracy > 2f ? deactivateAccuracy : 3f;

		action = Action.DEACTIVATE;
    }


	public void StopModifying()
	{
		action = Action.FINISHED;
	}


    #region Get Functions

	public bool IfFinished()
	{
		return action == Action.FINISHED;
	}


    public bool IfActivating()
    {
        return action == Action.ACTIVATE;
    }


    public bool IfDeactivating()
    {
        return action == Action.DEACTIVATE;
    }


	#endregion

    private Transform hashTransform;
    public Transform GetTransform()
    {
        if (hashTransform == null)
            hashTransform = transform;
        return hashTransform;
    }
	
}
