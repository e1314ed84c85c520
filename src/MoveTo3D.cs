/*
 * Moves this object's transform toward a target point in a coroutine, in world or local space. It
 * moves either at constant speed along a fixed direction or by easing a fraction of the remaining
 * gap each frame. MoveToStart records the mode, restarts the MovingTo coroutine and raises
 * OnMovingStart. The coroutine ends within stopDistance, or in constant mode once it has travelled
 * past the start distance. It then snaps to the target unless strict mode was turned off and
 * raises OnMovingStop, while Pause and Resume hold the loop without ending it.
 */
using System.Collections;
using UnityEngine;
using CALRALIO.Patterns;

public class MoveTo3D : MonoBehaviour
{
    public delegate void MoveAction(MoveTo3D script);

    /// <summary>
    /// True until a move starts. MoveToStop sets it without raising OnMovingStop.
    /// </summary>
    private bool isFinished = true;
    float currentDistance = 0;
    bool isLocalPosition;
    bool isStrictMode;
    bool isPaused;
    bool isLerpMovement;
    Vector3 moveVector;
    Vector3 startPosition;
    float sqrStartMagnitude;
    public float moveSpeed = 1;
    public float stopDistance = 0.05f;

    Transform hashTransform;

    public event MoveAction OnMovingStart;
    public event MoveAction OnMovingStop;

    float GetCurrentDistance(Vector3 target)
    {
        return isLocalPosition ? Vector3.Distance(GetTransform().localPosition, target) : Vector3.Distance(GetTransform().position, target);
    }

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

    /// <summary>
    /// The one- and two-argument overloads use world space with easing, not constant-speed
    /// movement.
    /// </summary>
    public void MoveToStart(Vector3 moveTo)
    {
        MoveToStart(moveTo, moveSpeed, false, true);
    }

    public void MoveToStart(Vector3 moveTo, float moveSpeed)
    {
        MoveToStart(moveTo, moveSpeed, false, true);
    }

    /// <summary>
    /// Must be called after MoveToStart, which turns strict mode back on each time.
    /// </summary>
    public void DisableStrictMode()
    {
        isStrictMode = false;
    }

    public void MoveToStart(Vector3 moveTo, float moveSpeed, bool isLocalPosition, bool isLerpMovement = false)
    {
        this.moveSpeed = moveSpeed;
        this.isLocalPosition = isLocalPosition;
        this.isLerpMovement = isLerpMovement;

        isStrictMode = true;
        isPaused = false;
        isFinished = false;

        if (!this.isLerpMovement)
        {
            var _v = moveTo - (isLocalPosition ? GetTransform().localPosition : GetTransform().position);
            moveVector = _v.normalized;
            // The squared start distance lets the coroutine detect overshoot without a square
            // root.
            sqrStartMagnitude = _v.sqrMagnitude;
            startPosition = isLocalPosition ? GetTransform().localPosition : GetTransform().position;
        }

        currentDistance = GetCurrentDistance(moveTo);

        // Stops by name any move still running, so only one coroutine drives the transform.
        StopCoroutine("MovingTo");
        StartCoroutine("MovingTo", moveTo);

        if (OnMovingStart != null)
        {
            OnMovingStart(this);
        }
    }

    public void MoveToStop()
    {
        isFinished = true;
        StopCoroutine("MovingTo");
    }

    IEnumerator MovingTo(Vector3 target)
    {
        currentDistance = GetCurrentDistance(target);
        // The loop test uses the distance measured before this frame's step, so the move ends one
        // frame after coming within stopDistance.
        while (currentDistance > stopDistance)
        {
            while (isPaused)
            {
                yield return null;
            }

            currentDistance = GetCurrentDistance(target);

            if (isLocalPosition)
            {
                // Lerp covers moveSpeed times frame time of the remaining gap. At speed 1 and 60
                // fps that is about 1.7% a frame, so the target is only approached and
                // stopDistance is what ends the move.
                if (isLerpMovement)
                {
                    GetTransform().localPosition = Vector3.Lerp(GetTransform().localPosition, target, moveSpeed * Time.deltaTime);
                }
                else
                {
                    GetTransform().localPosition = GetTransform().localPosition.ModifyAddValues(new Vector3(moveVector.x,
                                                                                                                moveVector.y,
                                                                                                                moveVector.z) * moveSpeed * Time.deltaTime
                                                                                               );

                    // For example, from (0,0,0) to (2,0,0) sqrStartMagnitude is 4. Once the
                    // squared distance travelled exceeds 4, the object has passed the target and
                    // the loop stops.
                    if (sqrStartMagnitude < (GetTransform().localPosition - startPosition).sqrMagnitude)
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
                    GetTransform().position = GetTransform().position.ModifyAddValues(new Vector3(moveVector.x,
                                                                                                  moveVector.y,
                                                                                                  moveVector.z) * moveSpeed * Time.deltaTime);

                    if (sqrStartMagnitude < (GetTransform().position - startPosition).sqrMagnitude)
                        break;
                }
            }


            yield return null;
        }

        // Without strict mode the object stays wherever the last step left it: within
        // stopDistance, or just past the target.
        if (isStrictMode)
        {
            if (isLocalPosition)
            {
                GetTransform().localPosition = target;
            }
            else
            {
                GetTransform().position = target;
            }
        }

        isFinished = true;

        if (OnMovingStop != null)
        {
            OnMovingStop(this);
        }
    }

    public bool IfPaused()
    {
        return isPaused;
    }

    public void Pause()
    {
        isPaused = true;
    }

    public void Resume()
    {
        isPaused = false;
    }

    public bool IfFinished()
    {
        return isFinished;
    }

    public Vector3 GetVelocity()
    {
        // The unit direction of the last constant-speed move; easing moves leave it unchanged.
        return moveVector;
    }

    public float GetCurrentDistance()
    {
        return currentDistance;
    }

    public Transform GetTransform()
    {
        return hashTransform ?? (hashTransform = transform);
    }
}
