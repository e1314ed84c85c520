/*
 * Empty component whose instance the engine passes as a parameter to lifecycle and update calls.
 */
using UnityEngine;

namespace CALRALIO.Core
{
	public class GameEngineToken : MonoBehaviour
	{
	}
}
