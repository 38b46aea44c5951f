/*
 * Two serializable settings groups for movement tuning, editable in the Inspector. One covers a
 * spread phase followed by a move phase, each with its own time and easing; the other covers a
 * distorted movement.
 */
namespace GarnoNo.RubyFlow
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    [Serializable]
    public class TwoStepMovementSettings
    {
        public float Delay;
        public Vector2 SpreadDirection;
        public float SpreadTime = 1;
        public float SpreadMinSpeed = 25;
        public float SpreadMaxSpeed = 100;
        public iTween.EaseType SpreadEaseType;
        public float MoveTime = 1;
        public iTween.EaseType MoveEaseType;
    }

    [Serializable]
    public class DistortedMovementSettings
    {
        public Vector2 DistortionDirection;
        public float DistortionMagnitude = 1;
        public float DistortionFadeTime = 1;
        public float Delay;
        public float Speed = 1000;
    }
}
