using UnityEngine;

/// <summary>
/// Bu scripti eklediğiniz objeye tıklandığında bu scriptin içindeki OnMouseDownAction eventi tetiklenir.
/// </summary>
public class OnMouseDownDispatcher : MonoBehaviour {

    public delegate void MouseDownAction(OnMouseDownDispatcher script);
    public event MouseDownAction OnMouseDownAction;

    /// <summary>
    /// Unity calls this when the mouse is pressed over this object's collider.
    /// </summary>
    private void OnMouseDown()
    {
        if (OnMouseDownAction != null)
        {
            OnMouseDownAction(this);
        }
    }

}
