/*
 * A range validation rule fixed to the range 0 to 1. The constructor sets the base bounds, and the
 * overridden setters throw NotSupportedException, so the bounds cannot be changed after
 * construction.
 */
using System;

namespace UserInterface.View
{
    public class PpuValidationRule : RangeValidationRule
    {
        public override double Maximum
        {
            get { return base.Maximum; }
            set { throw new NotSupportedException(); }
        }

        public override double Minimum
        {
            get { return base.Minimum; }
            set { throw new NotSupportedException(); }
        }

        public PpuValidationRule()
        {
            base.Minimum = 0;
            base.Maximum = 1;
        }
    }
}
