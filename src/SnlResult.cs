/*
 * Wraps a value produced by evaluating a predicate in one of several result kinds, each able to
 * present its value as a bool, int, bit data, string, navigator or collection. The abstract base
 * stores the kind. Every view in the base throws NotImplementedException except AsString, which
 * returns a placeholder text instead. Each subclass overrides only the views it can convert to, so
 * callers can read resultType first to choose a view that will not throw. Where a subclass
 * overrides a collection view, it wraps its single value in a new one-element list.
 */
namespace Intel.DAL.Common.IState.Snl
{
    using Intel.DAL.Common;
    using Intel.DAL.Common.BinaryUtilities;
    using System;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;

    [Serializable]
    public abstract class SnlResult : ISnlResult
    {
        /// <summary>
        /// Set once by the constructor; each subclass passes its own fixed kind, so it always
        /// matches the concrete type.
        /// </summary>
        internal readonly ESnlResultType resultType;

        protected SnlResult(ESnlResultType type)
        {
            this.resultType = type;
        }

        public virtual bool? AsBool
        {
            get { throw new NotImplementedException(); }
        }

        public virtual int AsInt
        {
            get { throw new NotImplementedException(); }
        }

        public virtual DataStore AsBitData
        {
            get { throw new NotImplementedException(); }
        }

        public virtual string AsString
        {
            // Unlike the other base views, this returns text rather than throwing, so AsString can
            // be called on any result.
            get { return "(AsString not implemented)"; }
        }

        public virtual IStateNav AsNav
        {
            get { throw new NotImplementedException(); }
        }

        public virtual List<bool> AsCollBool
        {
            get { throw new NotImplementedException(); }
        }

        public virtual List<int> AsCollInt
        {
            get { throw new NotImplementedException(); }
        }

        public virtual List<BitData> AsCollBitData
        {
            get { throw new NotImplementedException(); }
        }

        public virtual List<string> AsCollString
        {
            get { throw new NotImplementedException(); }
        }

        public virtual List<IStateNav> AsCollNav
        {
            get { throw new NotImplementedException(); }
        }

        public virtual List<ISnlResult> AsColl
        {
            get { throw new NotImplementedException(); }
        }

        public virtual Object AsObj
        {
            get { throw new NotImplementedException(); }
        }
    }

    [Serializable]
    public class SnlNullResult : SnlResult
    {
        /// <summary>
        /// Scalar views return null and collection views return a new empty list on each call.
        /// AsInt is not overridden, so it still throws here.
        /// </summary>
        public SnlNullResult() : base(ESnlResultType.Null) { }

        public override DataStore AsBitData
        {
            get { return null; }
        }

        public override bool? AsBool
        {
            get { return null; }
        }

        public override IStateNav AsNav
        {
            get { return null; }
        }

        public override string AsString
        {
            get { return null; }
        }

        public override object AsObj
        {
            get { return null; }
        }

        public override List<BitData> AsCollBitData
        {
            get { return new List<BitData>(); }
        }

        public override List<bool> AsCollBool
        {
            get { return new List<bool>(); }
        }

        public override List<int> AsCollInt
        {
            get { return new List<int>(); }
        }

        public override List<IStateNav> AsCollNav
        {
            get { return new List<IStateNav>(); }
        }

        public override List<string> AsCollString
        {
            get { return new List<string>(); }
        }

        public override List<ISnlResult> AsColl
        {
            get { return new List<ISnlResult>(); }
        }
    }

    [Serializable]
    public class SnlBoolResult : SnlResult
    {
        internal readonly bool val;

        public SnlBoolResult(bool val) : base(ESnlResultType.Bool)
        {
            this.val = val;
        }

        public override bool? AsBool
        {
            get { return this.val; }
        }

        public override int AsInt
        {
            // True maps to 1 and false to 0. AsBitData below builds a one-bit value from the same
            // number.
            get { return (this.val) ? 1 : 0; }
        }

        public override DataStore AsBitData
        {
            get
            {
                return new BitData(1, (this.val) ? 1 : 0);
            }
        }

        public override string AsString
        {
            get { return this.val.ToString(); }
        }

        public override List<bool> AsCollBool
        {
            get { return new List<bool>() { this.val }; }
        }
    }

    [Serializable]
    public class SnlIntResult : SnlResult
    {
        internal readonly int val;

        public SnlIntResult(int val) : base(ESnlResultType.Int)
        {
            this.val = val;
        }

        public override bool? AsBool
        {
            get { return (0 != this.val); }
        }

        public override int AsInt
        {
            get { return this.val; }
        }

        public override DataStore AsBitData
        {
            get
            {
                // The int is widened to long before Math.Abs so that Int32.MinValue does not
                // overflow. For example, -2147483648 gives 2147483648, and 0x80000000 after the
                // cast.
                uint posVal = (uint)Math.Abs((long)this.val);

                if (this.val < 0)
                {
                    // Rebuilds the two's complement bit pattern of a negative value. For example,
                    // -1 gives posVal 1, then MaxValue - 1 + 1 = 0xFFFFFFFF. For Int32.MinValue,
                    // 0xFFFFFFFF - 0x80000000 + 1 = 0x80000000, the same bits again.
                    posVal = UInt32.MaxValue - posVal + 1;
                }

                return new BitData(32, posVal);
            }
        }

        public override string AsString
        {
            get { return this.val.ToString(); }
        }

        public override List<int> AsCollInt
        {
            get { return new List<int>() { this.val }; }
        }
    }

    [Serializable]
    public class SnlBitDataResult : SnlResult
    {
        internal BitData val;

        public SnlBitDataResult(BitData val) : base(ESnlResultType.BitData)
        {
            this.val = val;
        }

        public override bool? AsBool
        {
            // True when any bit is set. The value is compared with a zero of the same BitSize, so
            // the width of the zero matches the width of the value.
            get { return !this.val.Equals(new BitData(this.val.BitSize, 0)); }
        }

        public override int AsInt
        {
            // Only the first element of Data is read and cast to int. Anything held in later
            // elements does not affect the result.
            get { return (int) this.val.Data[0]; }
        }

        public override DataStore AsBitData
        {
            get { return this.val; }
        }

        public override string AsString
        {
            // A null value gives an empty string; otherwise the value's hex text is returned.
            get { return (null == this.val) ? string.Empty : this.val.ToHex(); }
        }

        public override List<BitData> AsCollBitData
        {
            get { return new List<BitData>() { this.val }; }
        }
    }

    [Serializable]
    public class SnlStringResult : SnlResult
    {
        internal string val;

        public SnlStringResult(string val) : base(ESnlResultType.String)
        {
            this.val = val;
        }

        public override bool? AsBool
        {
            // Only text that begins with the whole word "false", in any letter case, is false. For
            // example, "False x" gives false, but "falsey" gives true because \b fails before "y".
            // Empty, null and "0" all give true.
            get { return !Regex.IsMatch(this.val ?? string.Empty, @"^false\b", RegexOptions.IgnoreCase); }
        }

        public override int AsInt
        {
            // Parses the string through AsBitData, so any parse failure raises the wrapped error
            // from there, then reads the first Data element.
            get { return (int)((BitData)this.AsBitData).Data[0]; }
        }

        public override DataStore AsBitData
        {
            get 
            {
                try
                {
                    // An empty string is parsed as "0". Any constructor failure is rethrown with
                    // the offending value included in the message.
                    return new BitData(String.Empty == this.val ? "0" : this.val);
                }
                catch (Exception ex)
                {
                    throw new Exception(String.Format("Unable to convert the value:\n\t{0}\n to a BitData. Error:\n{1}", this.val, ex.ToString()));
                }
            }
        }

        public override string AsString
        {
            get { return this.val; }
        }

        public override List<string> AsCollString
        {
            get { return new List<string>() { this.val }; }
        }
    }

    [Serializable]
    public class SnlNavResult : SnlResult
    {
        internal IStateNav val;

        public SnlNavResult(IStateNav val) : base(ESnlResultType.Nav)
        {
            this.val = val;
        }

        public override bool? AsBool
        {
            // A navigator counts as true, 1 and a one-bit 1 when it is non-null, and as false, 0
            // and a one-bit 0 when null.
            get { return (null == this.val) ? false : true; }
        }

        public override int AsInt
        {
            get { return (null == this.val) ? 0 : 1; }
        }

        public override DataStore AsBitData
        {
            get { return new BitData(1, (null == this.val) ? 0 : 1); }
        }

        public override IStateNav AsNav
        {
            get { return this.val; }
        }

        public override List<IStateNav> AsCollNav
        {
            get { return new List<IStateNav>() { this.val }; }
        }

        public override string AsString
        {
            get 
            { 
                // A null navigator gives an empty string; otherwise its Id is returned.
                return (null == this.val) ? string.Empty : this.val.Id;
            }
        }
    }
}
