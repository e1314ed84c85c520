using UnityEngine;

/// <summary>
/// Bu script, gui.OneButton component'ı üzerindeki included Actions listesine bu script'i ekleyip method kısmında 'OnClick' yazarak 
/// istediğiniz gui.OneButton component'ı OnClick olduğunda bu script içindeki OnClickAction eventini çağırabilirsiniz
/// OnClickAction eventini istediğiniz bir yerde kullanımı:
/// GetComponent<OnClickDispatcher>().OnClickAction += (_this) => { Debug.Log(_this.name); };
/// </summary>
public class OnClickDispatcher : MonoBehaviour {

    /// <summary>
    /// The sender is passed in so that one handler can serve several dispatchers.
    /// </summary>
    public delegate void ClickAction(OnClickDispatcher script);
    public event ClickAction OnClickAction;

    /// <summary>
    /// Called by name as a message, so it must stay named OnClick.
    /// </summary>
    private void OnClick()
    {
        if (OnClickAction != null)
        {
            OnClickAction(this);
        }
    }
}
