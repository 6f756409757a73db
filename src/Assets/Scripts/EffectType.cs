/*
 * Enumerates the effect kinds, from None through Other.
 */
using UnityEngine;

public enum EffectType
{
    None,
    SpeedUp,
    SpeedDown,
    DoubleJumps,
    Drunk,
    JumpIntensify,
    Shield,
    Other
}
