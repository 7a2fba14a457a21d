using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using IComDataObject = System.Runtime.InteropServices.ComTypes.IDataObject;

namespace CloudStoragePicker
{
    /// <summary>
    /// A clipboard or drag data object (COM IDataObject): each DataUnit a subclass sets makes its
    /// HGLOBAL contents when a reader asks for its format, and what a reader sets (the shell's
    /// drag image, the drop effects a target reports) is kept as the bytes of its HGLOBAL. It
    /// holds no advise sinks.
    /// </summary>
    public abstract class DataObjectBase : IComDataObject
    {
        private const int S_OK = 0;
        private const int DV_E_FORMATETC = unchecked((int)0x80040064);
        private const int E_NOTIMPL = unchecked((int)0x80004001);
        private const int OLE_E_ADVISENOTSUPPORTED = unchecked((int)0x80040003);
        private const int DATA_S_SAMEFORMATETC = 0x00040130;

        /// <summary>
        /// One format of the data object and how its contents are made.
        /// </summary>
        public abstract class DataUnit
        {
            protected DataUnit(short format)
            {
                Format = format;
            }

            public short Format { get; private set; }

            /// <summary>
            /// A new HGLOBAL with the contents; the reader owns and frees it.
            /// </summary>
            protected abstract IntPtr ConstructContents();

            internal IntPtr GetContents()
            {
                return ConstructContents();
            }
        }

        /// <summary>
        /// What a reader set: a copy of its HGLOBAL's bytes.
        /// </summary>
        private sealed class StoredUnit : DataUnit
        {
            public StoredUnit(short format, byte[] data) : base(format)
            {
                Data = data;
            }

            public byte[] Data { get; private set; }

            protected override IntPtr ConstructContents()
            {
                IntPtr r = Marshal.AllocHGlobal(Math.Max(1, Data.Length));
                Marshal.Copy(Data, 0, r, Data.Length);
                return r;
            }
        }

        private readonly List<DataUnit> _units = new List<DataUnit>();

        /// <summary>
        /// Offers the unit's format; a unit set before for the same format is replaced.
        /// </summary>
        protected void SetInherentData(DataUnit unit)
        {
            _units.RemoveAll(u => u.Format == unit.Format);
            _units.Add(unit);
        }

        private DataUnit Find(ref FORMATETC format)
        {
            if ((format.tymed & TYMED.TYMED_HGLOBAL) == 0)
                return null;
            short cfFormat = format.cfFormat;
            return _units.Find(u => u.Format == cfFormat);
        }

        public void GetData(ref FORMATETC format, out STGMEDIUM medium)
        {
            var unit = Find(ref format);
            if (unit == null)
                throw new COMException(null, DV_E_FORMATETC);
            medium = new STGMEDIUM { tymed = TYMED.TYMED_HGLOBAL, unionmember = unit.GetContents(), pUnkForRelease = null };
        }

        public void GetDataHere(ref FORMATETC format, ref STGMEDIUM medium)
        {
            throw new COMException(null, E_NOTIMPL);
        }

        public int QueryGetData(ref FORMATETC format)
        {
            return Find(ref format) == null ? DV_E_FORMATETC : S_OK;
        }

        public int GetCanonicalFormatEtc(ref FORMATETC formatIn, out FORMATETC formatOut)
        {
            formatOut = formatIn;
            formatOut.ptd = IntPtr.Zero;
            return DATA_S_SAMEFORMATETC;
        }

        public void SetData(ref FORMATETC formatIn, ref STGMEDIUM medium, bool release)
        {
            if (medium.tymed != TYMED.TYMED_HGLOBAL)
                throw new COMException(null, DV_E_FORMATETC);
            var data = new byte[0];
            if (medium.unionmember != IntPtr.Zero)
            {
                data = new byte[(int)NativeMethods.GlobalSize(medium.unionmember).ToUInt64()];
                var source = NativeMethods.GlobalLock(medium.unionmember);
                try
                {
                    Marshal.Copy(source, data, 0, data.Length);
                }
                finally
                {
                    NativeMethods.GlobalUnlock(medium.unionmember);
                }
            }
            SetInherentData(new StoredUnit(formatIn.cfFormat, data));
            if (release)
                NativeMethods.ReleaseStgMedium(ref medium);
        }

        /// <summary>
        /// The bytes a reader set for the format; null when none were set.
        /// </summary>
        protected byte[] GetStoredData(short format)
        {
            var unit = _units.Find(u => u.Format == format) as StoredUnit;
            return unit == null ? null : unit.Data;
        }

        public IEnumFORMATETC EnumFormatEtc(DATADIR direction)
        {
            if (direction != DATADIR.DATADIR_GET)
                throw new COMException(null, E_NOTIMPL);
            var formats = _units.ConvertAll(u => new FORMATETC { cfFormat = u.Format, dwAspect = DVASPECT.DVASPECT_CONTENT, lindex = -1, ptd = IntPtr.Zero, tymed = TYMED.TYMED_HGLOBAL });
            return new FormatEnumerator(formats.ToArray(), 0);
        }

        public int DAdvise(ref FORMATETC format, ADVF advf, IAdviseSink adviseSink, out int connection)
        {
            connection = 0;
            return OLE_E_ADVISENOTSUPPORTED;
        }

        public void DUnadvise(int connection)
        {
            throw new COMException(null, OLE_E_ADVISENOTSUPPORTED);
        }

        public int EnumDAdvise(out IEnumSTATDATA enumAdvise)
        {
            enumAdvise = null;
            return OLE_E_ADVISENOTSUPPORTED;
        }

        private sealed class FormatEnumerator : IEnumFORMATETC
        {
            private readonly FORMATETC[] _formats;
            private int _index;

            public FormatEnumerator(FORMATETC[] formats, int index)
            {
                _formats = formats;
                _index = index;
            }

            public int Next(int celt, FORMATETC[] rgelt, int[] pceltFetched)
            {
                int fetched = 0;
                while (fetched < celt && _index < _formats.Length)
                    rgelt[fetched++] = _formats[_index++];
                if (pceltFetched != null && pceltFetched.Length > 0)
                    pceltFetched[0] = fetched;
                return fetched == celt ? S_OK : 1;
            }

            public int Skip(int celt)
            {
                _index = Math.Min(_formats.Length, _index + celt);
                return _index < _formats.Length ? S_OK : 1;
            }

            public int Reset()
            {
                _index = 0;
                return S_OK;
            }

            public void Clone(out IEnumFORMATETC newEnum)
            {
                newEnum = new FormatEnumerator(_formats, _index);
            }
        }
    }
}
