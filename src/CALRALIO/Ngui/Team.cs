/*
 * Two-sided team marker for Ngui code: ALLY or OPPOSITE.
 */
using UnityEngine;

namespace CALRALIO.Ngui
{
    [SerializeField]
    public enum Team { ALLY, OPPOSITE }
}
