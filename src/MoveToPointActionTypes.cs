/*
 * Lists four move-to-point actions: WAIT, FIGHT, RUN and SUPPORT.
 */
using UnityEngine;

public enum MoveToPointActionTypes
{
    WAIT, FIGHT, RUN, SUPPORT
}
