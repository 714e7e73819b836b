/*
 * Keeps a current value against a fixed maximum and returns it raw, truncated, as a percentage or
 * as a fraction of the maximum. For example 30 of 120 gives Normalized 0.25 and PercentAsFloat 25.
 * A maximum of 0 gives infinity or NaN.
 */
using UnityEngine;

namespace ProgressBar.Utils
{
    /// <summary>
    /// 进度数值
    /// </summary>
    public class ProgressValue
    {
        private float m_Value;

        private float m_MaxValue;

        public ProgressValue(float value,float MaxValue)
        {
            m_Value = value;
            m_MaxValue = MaxValue;
        }

        public void Set(float newValue)
        {
            m_Value = newValue;
        }

        //无格式
        public float AsFloat
        {
            get { return m_Value; }
        }
        public int AsInt
        {
            get { return (int)m_Value; }
        }

        //带百分号
        public float PercentAsFloat
        {
            get { return Normalized * 100; }
        }
        public float PercentAsInt
        {
            // Truncates toward zero but still returns a float, so 25.7 becomes 25.
            get { return (int)PercentAsFloat; }
        }
        //归一化
        public float Normalized
        {
            get { return m_Value/m_MaxValue; }
        }
    }
}
