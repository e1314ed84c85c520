using UnityEngine;

/// <summary>
/// The battle's touch input manager; only its reference in ObjectReferences is used.
/// </summary>
public class TouchManager : MonoBehaviour
{
}
