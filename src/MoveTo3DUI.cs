/*
 * Moves a RectTransform toward a 2D target over several frames, by its anchoredPosition or its
 * world position, either easing with Lerp or at constant speed along a fixed direction.
 * MoveToStart stores the mode in fields and precomputes the direction for constant speed. It then
 * restarts the MovingTo coroutine by name and raises OnMovingStart. The coroutine reads those
 * fields each frame, snaps to the target when done, clears the moving flag and raises
 * OnMovingStop; MoveToStop halts it without snapping or raising OnMovingStop.
 */
using UnityEngine;
using System.Collections;

public class MoveTo3DUI : MonoBehaviour
{
    private bool isLocalPosition;
    private bool isLerpMovement;
	public float moveSpeed = 1f;
	public float stopDistance = 0.05f;
	private Vector2 moveVector;
	private Vector2 startPosition;
	private float sqrStartMagnitude;
	private RectTransform hashTransform;

    public delegate void MoveAction(MoveTo3DUI script);

	public event MoveAction OnMovingStart;
	public event MoveAction OnMovingStop;

    /// <summary>
    /// Bu methot ile bar'ın mevcut pozisyonu dan girilen pozisyon arasındaki mesafe bulunuyor. Eğer isLocalPosition true ise anchoredPosition değeri kontrol edilerek mesafe ölçülüyor.
    /// </summary>
    /// <param name="target"></param>
    private float GetCurrentDistance(Vector3 target)
    {
        return isLocalPosition ? Vector3.Distance(GetTransform().anchoredPosition, target) : Vector3.Distance(GetTransform().position, target); 
    }

	#region Variable Functions

	public void SetMoveSpeed(float moveSpeed)
	{
		this.moveSpeed = moveSpeed;
	}


	public float GetMoveSpeed()
	{
		return moveSpeed;
	}


	public void SetStopDistance(float stopDistance)
	{
		this.stopDistance = stopDistance;
	}


	public float GetStopDistance()
	{
		return stopDistance;
	}

	#endregion

	#region Move Functions

    /// <summary>
    /// İstenilen pozisyona position'a göre Lerp ile hareket eder ve moveSpeed değeri otomatik olarak atanır.
    /// </summary>
    /// <param name="moveTo"></param>
	public void MoveToStart(Vector3 moveTo)
	{
        // The Vector3 is converted to Vector2 here, dropping z, and the move always eases with
        // Lerp on the world position.
        MoveToStart(moveTo, moveSpeed, false, true);
	}

	public void MoveToStart(Vector3 moveTo, float moveSpeed)
	{
        MoveToStart(moveTo, moveSpeed, false, true);
	}

    public void MoveToStart(Vector2 moveTo, float moveSpeed, bool isLocalPosition, bool isLerpMovement = false)
    {
        isMoveing = true;
		this.moveSpeed = moveSpeed;
        this.isLocalPosition = isLocalPosition;
        this.isLerpMovement = isLerpMovement;

        if (!this.isLerpMovement)
        {
            // Constant-speed mode fixes the direction once: for a start at (0,0) and target (3,4),
            // f is (3,4), moveVector becomes (0.6,0.8) and sqrStartMagnitude is 25.
            Vector3 f = moveTo - (isLocalPosition ? GetTransform().anchoredPosition : new Vector2(GetTransform().position.x, GetTransform().position.y));
            moveVector = f.normalized;
            sqrStartMagnitude = f.sqrMagnitude;
            startPosition = isLocalPosition ? GetTransform().anchoredPosition : new Vector2(GetTransform().position.x, GetTransform().position.y);
        }

        // Stopping by name first means a new call replaces a running move instead of running two
        // at once; the string form is what lets StopCoroutine find it.
        StopCoroutine("MovingTo");
        StartCoroutine("MovingTo", moveTo);

        // StartCoroutine runs MovingTo up to its first yield before this line, so a target already
        // within stopDistance raises OnMovingStop before OnMovingStart.
        if (OnMovingStart != null)
        {
            OnMovingStart(this);
        }
    }

    public void MoveToStop()
    {
        // Leaves the object where it is and raises no OnMovingStop.
        isMoveing = false;

        StopCoroutine("MovingTo");
    }

	/// <summary>
    /// İstenilen pozisyona moveSpeed hızıyla gider. Eğer isLocalPosition true ise anchoredPosition değerini kullanarak pozisyona gider.
    /// </summary>
    /// <param name="target"></param>
	private IEnumerator MovingTo(Vector2 target)
	{
		float currentDistance = GetCurrentDistance(target);
		
        while (currentDistance > stopDistance)
        {
            currentDistance = GetCurrentDistance(target);

            if (isLocalPosition)
            {
                if (isLerpMovement)
                {
                    // Lerp closes the fraction moveSpeed*deltaTime of the remaining gap each
                    // frame, so speed 5 at 0.02 s closes 10%; it never lands exactly and relies on
                    // stopDistance and the final snap.
                    GetTransform().anchoredPosition = Vector2.Lerp(GetTransform().anchoredPosition, target, moveSpeed * Time.deltaTime);
                }
                else
                {
                    GetTransform().anchoredPosition = GetTransform().anchoredPosition + new Vector2(moveVector.x, moveVector.y) * moveSpeed * Time.deltaTime;
                    // Ends once the distance travelled from the start exceeds the start-to-target
                    // distance, so a step that overshoots ends the loop even if it never came
                    // within stopDistance.
                    if (sqrStartMagnitude < (GetTransform().anchoredPosition - startPosition).sqrMagnitude)
                        break;
                }
            }
            else
            {
                if (isLerpMovement)
                {
                    GetTransform().position = Vector3.Lerp(GetTransform().position, target, moveSpeed * Time.deltaTime);
                }
                else
                {
                    GetTransform().position = GetTransform().position.ModifyAddValues(new Vector3(moveVector.x, moveVector.y, 0f) * moveSpeed * Time.deltaTime);
                    if (sqrStartMagnitude < (new Vector2(GetTransform().position.x, GetTransform().position.y) - startPosition).sqrMagnitude)
                        break;
                }
            }

			yield return null;
		}

        // Snapping puts both modes exactly on the target after overshoot or easing.
        if (isLocalPosition)
        {
            GetTransform().anchoredPosition = target;
        }
        else
        {
            GetTransform().position = target;
        }

		isMoveing = false;

		if (OnMovingStop != null)
		{
			OnMovingStop(this);
		}

        yield break;
	}

	#endregion

    /// <summary>
    /// Caches the RectTransform on first call; every position read and write above goes through it.
    /// </summary>
    public RectTransform GetTransform()
    {
        if (hashTransform == null)
            hashTransform = GetComponent<RectTransform>();
        return hashTransform;
    }

    private bool isMoveing;
    public bool IfMoveing()
    {
        return isMoveing;
    }
}
