/*
 * Serializable curve setting that maps a time to Curve01 at time / TimeLen, scaled by MaxValue.
 * Past the end it clamps for DEFAULT, wraps for LOOP, and for any other wrap type plays back and
 * forth.
 */
using System;
using UnityEngine;

namespace Xft
{
    [Serializable]
    public class XCurveParam
    {
        [SerializeField] public WRAP_TYPE WrapType;

        [SerializeField] public float MaxValue = 1f;
        [SerializeField] public float TimeLen = 1f;

        [SerializeField]
        public AnimationCurve Curve01 = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));

        public float Evaluate(float time)
        {
            var percent = time / TimeLen;
            if (percent > 1f)
            {
                if (WrapType == WRAP_TYPE.DEFAULT)
                {
                    percent = 1f;
                }
                else if (WrapType == WRAP_TYPE.LOOP)
                {
                    var intPart = Mathf.FloorToInt(percent);
                    percent -= intPart;
                }
                else
                {
                    // Every second pass runs backward: 1.3 gives intPart 2 (even), so percent
                    // becomes 0.7; 2.3 gives intPart 3 (odd), so percent becomes 0.3.
                    var intPart = Mathf.FloorToInt(percent) + 1;
                    var intPart2 = Mathf.FloorToInt(percent);
                    if (intPart % 2 == 0)
                    {
                        percent = intPart - percent;
                    }
                    else
                    {
                        percent -= intPart2;
                    }
                }
            }
            return Curve01.Evaluate(percent)*MaxValue;
        }
    }
}
