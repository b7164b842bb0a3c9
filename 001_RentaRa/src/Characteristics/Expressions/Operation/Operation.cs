using System;
using RentaRa.Expressions;

namespace RentaRa.Characteristics.Expressions.Operation
{
    /// <summary>
    /// The Addition Operation
    /// </summary>
    public class AdditionOperation : BinaryOperation
    {
        /// <summary>
        /// Checks if valid Operation
        /// </summary>
        public override bool IsValid
        {
            get
            {
                // A binary node is valid only when both subtrees are. The && skips the right side
                // once the left is invalid.
                return (this.Left.IsValid && this.Right.IsValid);
            }
        }

        /// <summary>
        /// Calculates Value of Left Expression + Right
        /// </summary>
        public override double Value
        {
            get
            {
                // A double sum that overflows gives infinity instead of throwing an exception.
                return Left.Value + Right.Value;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        public AdditionOperation(IExpression left, IExpression right) : base(left, right) { }

        /// <summary>
        /// ICloneable Method
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            // Both children are cloned as well, so the copy shares no child nodes with the
            // original and can be changed on its own. Each child's Clone must return an
            // IExpression, or the cast throws InvalidCastException.
            return new AdditionOperation((IExpression)this.Left.Clone(), (IExpression)this.Right.Clone());
        }

        /// <summary>
        ///Equals Method
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // The type test keeps an addition from comparing equal to another operation with the
            // same operands. For example (a+b) never equals (a*b). The remaining comparison is
            // left to the base class.
            if (obj is AdditionOperation)
                return base.Equals(obj);
            return false;
        }

        /// <summary>
        /// GetHashCode Method
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // This delegates to the base class just as Equals does after its type check. Nodes of
            // different operation types with the same operands can still share a hash code, which
            // is allowed.
            return base.GetHashCode();
        }

        /// <summary>
        /// ToString Method
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Every node prints inside its own parentheses, so the text keeps the tree's grouping
            // whatever the operator precedence. For example 1+(2*3) prints as (1+(2*3)).
            return string.Format("({0}+{1})",
                Left.ToString(),
                Right.ToString());
        }
    }



    /// <summary>
    /// The And Operation
    /// </summary>
    public class AndOperation : BinaryOperation
    {
        /// <summary>
        /// Checks if valid Operation
        /// </summary>
        public override bool IsValid
        {
            get
            {
                return (this.Left.IsValid && this.Right.IsValid);
            }
        }

        /// <summary>
        /// Calculates Value of Left Expression
        /// </summary>
        public override double Value
        {
            get
            {
                // The result starts as false (0) and becomes 1 only when both sides are exactly 1.
                double a = 0;
                // Only an exact 1 counts as true, so 2 and 1 gives 0, and so does 0.5 and 1. The
                // && skips the right subtree when the left value is not 1.
                if (this.Left.Value == 1 && this.Right.Value == 1)
                    a = 1;
                return a;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        public AndOperation(IExpression left, IExpression right) : base(left, right) { }

        /// <summary>
        /// ICloneable Method
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            return new AndOperation((IExpression)this.Left.Clone(), (IExpression)this.Right.Clone());
        }

        /// <summary>
        /// ToString Method
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Word operators are printed with spaces on both sides so the keyword stays apart from
            // its operands.
            return string.Format("({0} and {1})",
                Left.ToString(),
                Right.ToString());
        }
    }


    /// <summary>
    /// The Division Operation
    /// </summary>
    public class DivisionOperation : BinaryOperation
    {
        /// <summary>
        /// Checks if valid Operation
        /// </summary>
        public override bool IsValid
        {
            get
            {
                // Validity depends on the divisor's current value, so checking it evaluates the
                // whole right subtree. A divisor of zero makes the node invalid even when both
                // children are valid. The && stops early, so the divisor is never evaluated once
                // either child is invalid.
                return (Left.IsValid && Right.IsValid && (Right.Value != 0));
            }
        }
        /// <summary>
        /// Calculates Value of Left Expression / Right
        /// </summary>
        public override double Value
        {
            get
            {
                // A zero divisor yields 0 instead of an infinity or NaN, so Value can still be
                // read on an invalid node. For example 6/3 gives 2 but 6/0 gives 0. The divisor is
                // evaluated once for this test and again for the division.
                if (this.Right.Value != 0)
                    return this.Left.Value / this.Right.Value;
                else
                    return 0;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        public DivisionOperation(IExpression left, IExpression right) : base(left, right) { }

        /// <summary>
        /// ICloneable Method
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            return new DivisionOperation((IExpression)this.Left.Clone(), (IExpression)this.Right.Clone());
        }

        /// <summary>
        ///Equals Method
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            if (obj is DivisionOperation)
                return base.Equals(obj);
            // Any other type gives false, whether or not its operands match. For example (a/b)
            // never equals (a-b).
            return false;
        }

        /// <summary>
        /// GetHashCode Method
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// ToString Method
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // The slash prints with no spaces, as do the other arithmetic operators. For example
            // (6/3).
            return string.Format("({0}/{1})",
                Left.ToString(),
                Right.ToString());
        }
    }

    /// <summary>
    /// The Equals Operation
    /// </summary>
    public class EqOperation : BinaryOperation
    {
        /// <summary>
        /// Checks if valid Operation
        /// </summary>
        public override bool IsValid
        {
            get
            {
                return (this.Left.IsValid && this.Right.IsValid);
            }
        }

        /// <summary>
        /// Calculates Value of Left Expression == Right
        /// </summary>
        public override double Value
        {
            get
            {
                // This is an exact double comparison, so (0.1+0.2)==0.3 gives 0. A NaN operand
                // also gives 0, because NaN never equals anything, itself included.
                if (this.Left.Value != this.Right.Value)
                    return 0;
                else
                    return 1;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        public EqOperation(IExpression left, IExpression right) : base(left, right) { }

        /// <summary>
        /// ICloneable Method
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            return new EqOperation((IExpression)this.Left.Clone(), (IExpression)this.Right.Clone());
        }

        /// <summary>
        /// ToString Method
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Equality prints as a double equals sign, (a==b), while the other comparisons print
            // as words.
            return string.Format("({0}=={1})",
                Left.ToString(),
                Right.ToString());
        }
    }


    /// <summary>
    /// The Greater than or equal to  Operation
    /// </summary>
    public class GtEqOperation : BinaryOperation
    {
        /// <summary>
        /// Checks if valid Operation
        /// </summary>
        public override bool IsValid
        {
            get
            {
                return (this.Left.IsValid && this.Right.IsValid);
            }
        }

        /// <summary>
        /// Calculates Value of Left Expression >= Right
        /// </summary>
        public override double Value
        {
            get
            {
                // Any comparison with a NaN operand is false and gives 0. The same holds for gt,
                // lt and lteq.
                if (this.Left.Value >= this.Right.Value)
                    return 1;
                else
                    return 0;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        public GtEqOperation(IExpression left, IExpression right) : base(left, right) { }

        /// <summary>
        /// ICloneable Method
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            return new GtEqOperation((IExpression)this.Left.Clone(), (IExpression)this.Right.Clone());
        }

        /// <summary>
        /// ToString Method
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // The comparison operators print as the words gt, gteq, lt and lteq, each with
            // surrounding spaces.
            return string.Format("({0} gteq {1})",
                Left.ToString(),
                Right.ToString());
        }
    }

    /// <summary>
    /// The Greater than Operation
    /// </summary>
    public class GtOperation : BinaryOperation
    {
        /// <summary>
        /// Checks if valid Operation
        /// </summary>
        public override bool IsValid
        {
            get
            {
                return (this.Left.IsValid && this.Right.IsValid);
            }
        }

        /// <summary>
        /// Calculates Value of Left Expression > Right
        /// </summary>
        public override double Value
        {
            get
            {
                if (this.Left.Value > this.Right.Value)
                    return 1;
                else
                    return 0;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        public GtOperation(IExpression left, IExpression right) : base(left, right) { }

        /// <summary>
        /// ICloneable Method
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            return new GtOperation((IExpression)this.Left.Clone(), (IExpression)this.Right.Clone());
        }

        /// <summary>
        /// ToString Method
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return string.Format("({0} gt {1})",
                Left.ToString(),
                Right.ToString());
        }
    }

    /// <summary>
    /// The Less than equal Operation
    /// </summary>
    public class LtEqOperation : BinaryOperation
    {
        /// <summary>
        /// Checks if valid Operation
        /// </summary>
        public override bool IsValid
        {
            get
            {
                return (this.Left.IsValid && this.Right.IsValid);
            }
        }

        /// <summary>
        /// Calculates Value of Left Expression &lt;= Right
        /// </summary>
        public override double Value
        {
            get
            {
                if (this.Left.Value <= this.Right.Value)
                    return 1;
                else
                    return 0;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        public LtEqOperation(IExpression left, IExpression right) : base(left, right) { }

        /// <summary>
        /// ICloneable Method
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            return new LtEqOperation((IExpression)this.Left.Clone(), (IExpression)this.Right.Clone());
        }

        /// <summary>
        /// ToString Method
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return string.Format("({0} lteq {1})",
                Left.ToString(),
                Right.ToString());
        }
    }

    /// <summary>
    /// The Less than Operation
    /// </summary>
    public class LtOperation : BinaryOperation
    {
        /// <summary>
        /// Checks if valid Operation
        /// </summary>
        public override bool IsValid
        {
            get
            {
                return (this.Left.IsValid && this.Right.IsValid);
            }
        }

        /// <summary>
        /// Calculates Value of Left Expression &lt; Right
        /// </summary>
        public override double Value
        {
            get
            {
                if (this.Left.Value < this.Right.Value)
                    return 1;
                else
                    return 0;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        public LtOperation(IExpression left, IExpression right) : base(left, right) { }

        /// <summary>
        /// ICloneable Method
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            return new LtOperation((IExpression)this.Left.Clone(), (IExpression)this.Right.Clone());
        }

        /// <summary>
        /// ToString Method
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return string.Format("({0} lt {1})",
                Left.ToString(),
                Right.ToString());
        }
    }

    /// <summary>
    /// The Multiplication Operation
    /// </summary>
    public class MultiplicationOperation : BinaryOperation
    {
        /// <summary>
        /// Checks if valid Operation
        /// </summary>
        public override bool IsValid
        {
            get
            {
                return (this.Left.IsValid && this.Right.IsValid);
            }
        }

        /// <summary>
        /// Calculates Value of Left Expression * Right
        /// </summary>
        public override double Value
        {
            get
            {
                // A double product that overflows gives infinity instead of throwing. Multiplying
                // by 0 gives 0 unless the other side is infinity or NaN.
                return Left.Value * Right.Value;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        public MultiplicationOperation(IExpression left, IExpression right) : base(left, right) { }

        /// <summary>
        /// ICloneable Method
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            return new MultiplicationOperation((IExpression)this.Left.Clone(), (IExpression)this.Right.Clone());
        }

        /// <summary>
        ///Equals Method
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            if (obj is MultiplicationOperation)
                return base.Equals(obj);
            return false;
        }

        /// <summary>
        /// GetHashCode Method
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// ToString Method
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return string.Format("({0}*{1})",
                Left.ToString(),
                Right.ToString());
        }
    }

    /// <summary>
    /// The Or Operation
    /// </summary>
    public class OrOperation : BinaryOperation
    {
        /// <summary>
        /// Checks if valid Operation
        /// </summary>
        public override bool IsValid
        {
            get
            {
                return (this.Left.IsValid && this.Right.IsValid);
            }
        }

        /// <summary>
        /// Calculates Value of Left Expression or Right
        /// </summary>
        public override double Value
        {
            get
            {
                // The result starts as false (0) and becomes 1 when either side is exactly 1.
                double a = 0;
                // Only an exact 1 counts as true, so 2 or 0 gives 0 while 1 or 5 gives 1. The ||
                // skips the right subtree once the left value is 1.
                if (this.Left.Value == 1 || this.Right.Value == 1)
                    a = 1;
                return a;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        public OrOperation(IExpression left, IExpression right) : base(left, right) { }

        /// <summary>
        /// ICloneable Method
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            return new OrOperation((IExpression)this.Left.Clone(), (IExpression)this.Right.Clone());
        }

        /// <summary>
        /// ToString Method
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return string.Format("({0} or {1})",
                Left.ToString(),
                Right.ToString());
        }
    }


    /// <summary>
    /// The Subtraction Operation
    /// </summary>
    public class SubtractionOperation : BinaryOperation
    {
        /// <summary>
        /// Checks if valid Operation
        /// </summary>
        public override bool IsValid
        {
            get
            {
                return (this.Left.IsValid && this.Right.IsValid);
            }
        }

        /// <summary>
        /// Calculates Value of Left Expression - Right
        /// </summary>
        public override double Value
        {
            get
            {
                // The order matters here: Left minus Right, so 5-2 gives 3, while swapping the
                // operands gives -3.
                return Left.Value - Right.Value;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        public SubtractionOperation(IExpression left, IExpression right) : base(left, right) { }

        /// <summary>
        /// ICloneable Method
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            return new SubtractionOperation((IExpression)this.Left.Clone(), (IExpression)this.Right.Clone());
        }

        /// <summary>
        ///Equals Method
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            if (obj is SubtractionOperation)
                return base.Equals(obj);
            return false;
        }

        /// <summary>
        /// GetHashCode Method
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// ToString Method
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return string.Format("({0}-{1})",
                Left.ToString(),
                Right.ToString());
        }
    }
}
