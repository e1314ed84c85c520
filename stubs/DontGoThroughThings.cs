// Stand-in for the community script DontGoThroughThings (Unify wiki, anti-tunnelling for fast bodies): a plain component, since no physics is simulated here.
using UnityEngine;

public class DontGoThroughThings : MonoBehaviour
{
}
