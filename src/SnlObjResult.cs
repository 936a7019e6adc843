/*
 * Result classes that each hold one value, tagged with an ESnlResultType passed to the SnlResult
 * base: either an arbitrary object or a list of bools, ints, BitData, strings, navigators or
 * nested results. Every collection class answers the shared conversions the same way. AsBool is
 * true when the list is non-empty, AsInt is the element count, and AsBitData is that count as a
 * new 32-bit BitData. The typed collection property returns the stored list itself, which the
 * constructor kept without copying, so changes made through it show in the result. Any conversion
 * a class does not override falls back to the base class.
 */
using System;
using System.Collections.Generic;
using Intel.DAL.Common.BinaryUtilities;

namespace Intel.DAL.Common.IState.Snl
{
    [System.Serializable]
    public class SnlObjResult : SnlResult
    {
        /// <summary>
        /// Holds the object as given. AsString calls ToString on it, so a null value throws a
        /// NullReferenceException there, while AsObj just returns null.
        /// </summary>
        internal readonly object val;

        public SnlObjResult( object val )
            : base( ESnlResultType.Obj )
        {
            this.val = val;
        }

        public override object AsObj
        {
            get
            {
                return val;
            }
        }

        public override string AsString
        {
            get
            {
                return val.ToString();
            }
        }
    }

    [System.Serializable]
    public class SnlCollBoolResult : SnlResult
    {
        internal readonly List<bool> coll;

        public SnlCollBoolResult( List<bool> coll ) : base(ESnlResultType.CollBool)
        {
            this.coll = coll;
        }

        public override Nullable<bool> AsBool
        {
            get
            {
                // Non-empty means true, so an empty list gives false; the nullable result is never
                // null here.
                return coll.Count > 0;
            }
        }

        public override int AsInt
        {
            get
            {
                return coll.Count;
            }
        }

        public override DataStore AsBitData
        {
            get
            {
                // The element count as a BitData of sizeof(uint) times 8, which is 32 bits; a list
                // of three elements gives a 32-bit value of 3.
                return new BitData(sizeof(uint) * 8, coll.Count);
            }
        }

        public override List<bool> AsCollBool
        {
            get
            {
                return coll;
            }
        }

        public override string AsString
        {
            get
            {
                // This is fixed text and does not list the elements. The other collection results
                // in this file keep the base AsString.
                return "[bool collection]";
            }
        }
    }

    [System.Serializable]
    public class SnlCollIntResult : SnlResult
    {
        internal readonly List<int> coll;

        public SnlCollIntResult( List<int> coll )
            : base(ESnlResultType.CollInt)
        {
            this.coll = coll;
        }

        public override Nullable<bool> AsBool
        {
            get
            {
                return coll.Count > 0;
            }
        }

        public override int AsInt
        {
            get
            {
                return coll.Count;
            }
        }

        public override DataStore AsBitData
        {
            get
            {
                // Like the other collections, the BitData form is the count, not any element's
                // value: a list holding 7 and 9 gives 2.
                return new BitData(sizeof(uint) * 8, coll.Count);
            }
        }

        public override List<int> AsCollInt
        {
            get
            {
                return coll;
            }
        }
    }

    [System.Serializable]
    public class SnlCollBitDataResult : SnlResult
    {
        internal readonly List<BitData> coll;

        public SnlCollBitDataResult( List<BitData> coll )
            : base(ESnlResultType.CollBitData)
        {
            this.coll = coll;
        }

        public override Nullable<bool> AsBool
        {
            get
            {
                return coll.Count > 0;
            }
        }

        public override int AsInt
        {
            get
            {
                return coll.Count;
            }
        }

        public override DataStore AsBitData
        {
            get
            {
                return new BitData(sizeof(uint) * 8, coll.Count);
            }
        }

        public override List<BitData> AsCollBitData
        {
            get
            {
                return coll;
            }
        }
    }

    [System.Serializable]
    public class SnlCollStringResult : SnlResult
    {
        internal readonly List<string> coll;

        public SnlCollStringResult( List<string> coll )
            : base(ESnlResultType.CollString)
        {
            this.coll = coll;
        }

        public override Nullable<bool> AsBool
        {
            get
            {
                return coll.Count > 0;
            }
        }

        public override int AsInt
        {
            get
            {
                return coll.Count;
            }
        }

        public override DataStore AsBitData
        {
            get
            {
                return new BitData(sizeof(uint) * 8, coll.Count);
            }
        }

        public override List<string> AsCollString
        {
            get
            {
                return coll;
            }
        }
    }

    [System.Serializable]
    public class SnlCollNavResult : SnlResult
    {
        internal List<IStateNav> coll;

        public SnlCollNavResult( List<IStateNav> coll )
            : base(ESnlResultType.CollNav)
        {
            this.coll = coll;
        }

        public override Nullable<bool> AsBool
        {
            get
            {
                return coll.Count > 0;
            }
        }

        public override int AsInt
        {
            get
            {
                return coll.Count;
            }
        }

        public override DataStore AsBitData
        {
            get
            {
                return new BitData(sizeof(uint) * 8, coll.Count);
            }
        }

        public override List<IStateNav> AsCollNav
        {
            get
            {
                return coll;
            }
        }
    }

    [System.Serializable]
    public class SnlCollObjResult : SnlResult
    {
        internal readonly List<ISnlResult> coll;

        public SnlCollObjResult( List<ISnlResult> coll )
            : base(ESnlResultType.CollObj)
        {
            this.coll = coll;
        }

        public override Nullable<bool> AsBool
        {
            get
            {
                return coll.Count > 0;
            }
        }

        public override int AsInt
        {
            get
            {
                return coll.Count;
            }
        }

        public override DataStore AsBitData
        {
            get
            {
                return new BitData(sizeof(uint) * 8, coll.Count);
            }
        }

        public override List<ISnlResult> AsColl
        {
            get
            {
                return coll;
            }
        }
    }
}
