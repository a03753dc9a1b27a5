// Inspector range with a step for the card games' tuning fields (written from its callers).
using UnityEngine;

namespace CardGameSystem
{
    public class RangeWithStepAttribute : PropertyAttribute
    {
        public readonly float min;
        public readonly float max;
        public readonly float step;

        public RangeWithStepAttribute(float min, float max, float step)
        {
            this.min = min;
            this.max = max;
            this.step = step;
        }
    }
}
