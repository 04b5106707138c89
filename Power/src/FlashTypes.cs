/*
 * Three zero-based enums for animation playback mode, object kind and tween rotation direction. An
 * unset field reads as the zero member.
 */
using System;

namespace Power
{
    public enum FlashAnimationType
    {
        None = 0,
        Loop = 1,
        Once = 2,
    }

    public enum FlashObjectType
    {
        Object = 0,
        Graphic = 1,
        Container = 2,
        Polygon = 3,
    }

    public enum FlashTweenRotateType
    {
        None = 0,
        Auto = 1,
        Clockwise = 2,
        CClockwise = 3,
    }
}
