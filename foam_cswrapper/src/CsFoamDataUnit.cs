using System;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;
using System.Collections;

namespace foam_cswrapper
{
    /// <summary>
    /// C# Wrapper for C++ class CFoamDataUnit
    /// </summary>
    public class CsFoamDataUnit : IDisposable
    {
        /// <summary>
        /// Set once Dispose has run, so repeated Dispose calls, including the one from the
        /// finalizer, free the native object at most once. Ownership of m_hData follows AutoDelete:
        /// only an owning wrapper ever calls FoamFreeDataUnit.
        /// </summary>
        private bool disposed = false;

        #region dllimport of bindings
 /// <summary>
 /// The bitness is worked out once on first use. A process cannot change pointer size while
 /// running, so the cached value stays valid.
 /// </summary>
 static volatile bool bIs64Initialized = false;
        static bool bIs64Bit = false;
        private static bool Is64Bit
        {
            get
            {
                if (!bIs64Initialized)
                {
                    // A pointer size of 4 means a 32-bit process. Any size other than 4 or 8
                    // leaves the flag false, which selects the 32-bit library.
                    if (Marshal.SizeOf(typeof(IntPtr)) == 4)
                    {
                        bIs64Bit = false;
                    }
                    else if (Marshal.SizeOf(typeof(IntPtr)) == 8)
                    {
                        bIs64Bit = true;
                    }
                    // Set only after the bitness, so a thread that sees the flag also sees it.
                    bIs64Initialized = true;
                }
                return bIs64Bit;
            }
        }

        /// <summary>
        /// Every entry point is imported twice under the same native name, once from "foam" and
        /// once from "foam64". Only the import matching Is64Bit is ever called, and P/Invoke loads
        /// a library at its first call. So only the library for the running bitness has to be
        /// present.
        /// </summary>
        [DllImport("foam", EntryPoint = "FoamDupDataUnit")]
        private static extern IntPtr Foam32DupDataUnit(IntPtr hOrig);

        [DllImport("foam64", EntryPoint = "FoamDupDataUnit")]
        private static extern IntPtr Foam64DupDataUnit(IntPtr hOrig);

        internal static IntPtr FoamDupDataUnit(IntPtr hOrig)
        {
            if (Is64Bit)
                return Foam64DupDataUnit(hOrig);
            else
                return Foam32DupDataUnit(hOrig);
        }


        [DllImport("foam", EntryPoint = "FoamCreateDataUnit")]
        private static extern IntPtr Foam32CreateDataUnit();

        [DllImport("foam64", EntryPoint = "FoamCreateDataUnit")]
        private static extern IntPtr Foam64CreateDataUnit();

        internal static IntPtr FoamCreateDataUnit()
        {
            if (Is64Bit)
                return Foam64CreateDataUnit();
            else
                return Foam32CreateDataUnit();
        }


        [DllImport("foam", EntryPoint = "FoamFreeDataUnit")]
        private static extern void Foam32FreeDataUnit(IntPtr hData);

        [DllImport("foam64", EntryPoint = "FoamFreeDataUnit")]
        private static extern void Foam64FreeDataUnit(IntPtr hData);

        internal static void FoamFreeDataUnit(IntPtr hData)
        {
            if (Is64Bit)
                Foam64FreeDataUnit(hData);
            else
                Foam32FreeDataUnit(hData);
        }


        [DllImport("foam", EntryPoint = "FoamRead")]
        private static extern IntPtr Foam32Read(Stream pStream);

        [DllImport("foam64", EntryPoint = "FoamRead")]
        private static extern IntPtr Foam64Read(Stream pStream);

        internal static IntPtr FoamRead(Stream pStream)
        {
            if (Is64Bit)
                return Foam64Read(pStream);
            else
                return Foam32Read(pStream);
        }


        [DllImport("foam", EntryPoint = "FoamReadBuffer")]
        private static extern IntPtr Foam32ReadBuffer(IntPtr pStream);

        [DllImport("foam64", EntryPoint = "FoamReadBuffer")]
        private static extern IntPtr Foam64ReadBuffer(IntPtr pStream);

        internal static IntPtr FoamReadBuffer(IntPtr pStream)
        {
            if (Is64Bit)
                return Foam64ReadBuffer(pStream);
            else
                return Foam32ReadBuffer(pStream);
        }


        [DllImport("foam", EntryPoint = "FoamWrite")]
        private static extern int Foam32Write(Stream pStream, IntPtr hData);

        [DllImport("foam64", EntryPoint = "FoamWrite")]
        private static extern int Foam64Write(Stream pStream, IntPtr hData);

        internal static int FoamWrite(Stream pStream, IntPtr hData)
        {
            if (Is64Bit)
                return Foam64Write(pStream, hData);
            else
                return Foam32Write(pStream, hData);
        }


        [DllImport("foam", EntryPoint = "FoamRemove")]
        private static extern int Foam32Remove(IntPtr pName, int nIndex, IntPtr hData);

        [DllImport("foam64", EntryPoint = "FoamRemove")]
        private static extern int Foam64Remove(IntPtr pName, int nIndex, IntPtr hData);

        internal static int FoamRemove(IntPtr pName, int nIndex, IntPtr hData)
        {
            if (Is64Bit)
                return Foam64Remove(pName, nIndex, hData);
            else
                return Foam32Remove(pName, nIndex, hData);
        }


        [DllImport("foam", EntryPoint = "FoamCreateSubUnit")]
        private static extern IntPtr Foam32CreateSubUnit(IntPtr pName, int nIndex, IntPtr hData);

        [DllImport("foam64", EntryPoint = "FoamCreateSubUnit")]
        private static extern IntPtr Foam64CreateSubUnit(IntPtr pName, int nIndex, IntPtr hData);

        internal static IntPtr FoamCreateSubUnit(IntPtr pName, int nIndex, IntPtr hData)
        {
            if (Is64Bit)
                return Foam64CreateSubUnit(pName, nIndex, hData);
            else
                return Foam32CreateSubUnit(pName, nIndex, hData);
        }


        [DllImport("foam", EntryPoint = "FoamInsertAsSubUnit")]
        private static extern IntPtr Foam32InsertAsSubUnit(IntPtr pName, int nIndex, IntPtr hDest, IntPtr hAdd);

        [DllImport("foam64", EntryPoint = "FoamInsertAsSubUnit")]
        private static extern IntPtr Foam64InsertAsSubUnit(IntPtr pName, int nIndex, IntPtr hDest, IntPtr hAdd);

        internal static IntPtr FoamInsertAsSubUnit(IntPtr pName, int nIndex, IntPtr hDest, IntPtr hAdd)
        {
            if (Is64Bit)
                return Foam64InsertAsSubUnit(pName, nIndex, hDest, hAdd);
            else
                return Foam32InsertAsSubUnit(pName, nIndex, hDest, hAdd);
        }


        /// <summary>
        /// The params array is marshalled as a pointer to its first element. Callers end the list
        /// with NULLDataUnit.
        /// </summary>
        [DllImport("foam", EntryPoint = "FoamSelectBool")]
        private static extern int Foam32SelectBool(ref int pDest, IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam64", EntryPoint = "FoamSelectBool")]
        private static extern int Foam64SelectBool(ref int pDest, IntPtr pName, int nIndex, params IntPtr[] dataunits);

        internal static int FoamSelectBool(ref int pDest, IntPtr pName, int nIndex, params IntPtr[] dataunits)
        {
            if (Is64Bit)
                return Foam64SelectBool(ref pDest, pName, nIndex, dataunits);
            else
                return Foam32SelectBool(ref pDest, pName, nIndex, dataunits);
        }


        [DllImport("foam", EntryPoint = "FoamArraySelectBool")]
        private static extern int Foam32ArraySelectBool(ref int pDest, IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam64", EntryPoint = "FoamArraySelectBool")]
        private static extern int Foam64ArraySelectBool(ref int pDest, IntPtr pName, int nIndex, params IntPtr[] dataunits);

        internal static int FoamArraySelectBool(ref int pDest, IntPtr pName, int nIndex, params IntPtr[] dataunits)
        {
            if (Is64Bit)
                return Foam64ArraySelectBool(ref pDest, pName, nIndex, dataunits);
            else
                return Foam32ArraySelectBool(ref pDest, pName, nIndex, dataunits);
        }


        [DllImport("foam", EntryPoint = "FoamSelectChar")]
        private static extern int Foam32SelectChar(ref IntPtr pDest, IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam64", EntryPoint = "FoamSelectChar")]
        private static extern int Foam64SelectChar(ref IntPtr pDest, IntPtr pName, int nIndex, params IntPtr[] dataunits);

        internal static int FoamSelectChar(ref IntPtr pDest, IntPtr pName, int nIndex, params IntPtr[] dataunits)
        {
            if (Is64Bit)
                return Foam64SelectChar(ref pDest, pName, nIndex, dataunits);
            else
                return Foam32SelectChar(ref pDest, pName, nIndex, dataunits);
        }


        [DllImport("foam", EntryPoint = "FoamSelectUChar")]
        private static extern int Foam32SelectUChar(ref byte pDest, IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam64", EntryPoint = "FoamSelectUChar")]
        private static extern int Foam64SelectUChar(ref byte pDest, IntPtr pName, int nIndex, params IntPtr[] dataunits);

        internal static int FoamSelectUChar(ref byte pDest, IntPtr pName, int nIndex, params IntPtr[] dataunits)
        {
            if (Is64Bit)
                return Foam64SelectUChar(ref pDest, pName, nIndex, dataunits);
            else
                return Foam32SelectUChar(ref pDest, pName, nIndex, dataunits);
        }


        [DllImport("foam", EntryPoint = "FoamArraySelectChar")]
        private static extern int Foam32ArraySelectChar(ref IntPtr pDest, IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam64", EntryPoint = "FoamArraySelectChar")]
        private static extern int Foam64ArraySelectChar(ref IntPtr pDest, IntPtr pName, int nIndex, params IntPtr[] dataunits);

        internal static int FoamArraySelectChar(ref IntPtr pDest, IntPtr pName, int nIndex, params IntPtr[] dataunits)
        {
            if (Is64Bit)
                return Foam64ArraySelectChar(ref pDest, pName, nIndex, dataunits);
            else
                return Foam32ArraySelectChar(ref pDest, pName, nIndex, dataunits);
        }


        [DllImport("foam", EntryPoint = "FoamArraySelectUChar")]
        private static extern int Foam32ArraySelectUChar(ref byte pDest, IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam64", EntryPoint = "FoamArraySelectUChar")]
        private static extern int Foam64ArraySelectUChar(ref byte pDest, IntPtr pName, int nIndex, params IntPtr[] dataunits);

        internal static int FoamArraySelectUChar(ref byte pDest, IntPtr pName, int nIndex, params IntPtr[] dataunits)
        {
            if (Is64Bit)
                return Foam64ArraySelectUChar(ref pDest, pName, nIndex, dataunits);
            else
                return Foam32ArraySelectUChar(ref pDest, pName, nIndex, dataunits);
        }


        /// <summary>
        /// These imports have no dispatching wrapper of their own. Only the ArraySelect forms below
        /// are used in this file.
        /// </summary>
        [DllImport("foam", EntryPoint = "FoamSelectShort")]
        private static extern int Foam32SelectShort(ref Int16 pDest, IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam64", EntryPoint = "FoamSelectShort")]
        private static extern int Foam64SelectShort(ref Int16 pDest, IntPtr pName, int nIndex, params IntPtr[] dataunits);


        [DllImport("foam", EntryPoint = "FoamArraySelectShort")]
        private static extern int Foam32ArraySelectShort(ref Int16 pDest, IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam64", EntryPoint = "FoamArraySelectShort")]
        private static extern int Foam64ArraySelectShort(ref Int16 pDest, IntPtr pName, int nIndex, params IntPtr[] dataunits);


        internal static int FoamArraySelectShort(ref Int16 pDest, IntPtr pName, int nIndex, params IntPtr[] dataunits)
        {
            if (Is64Bit)
                return Foam64ArraySelectShort(ref pDest, pName, nIndex, dataunits);
            else
                return Foam32ArraySelectShort(ref pDest, pName, nIndex, dataunits);
        }


        [DllImport("foam", EntryPoint = "FoamSelectUShort")]
        private static extern int Foam32SelectUShort(ref UInt16 pDest, IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam64", EntryPoint = "FoamSelectUShort")]
        private static extern int Foam64SelectUShort(ref UInt16 pDest, IntPtr pName, int nIndex, params IntPtr[] dataunits);


        [DllImport("foam", EntryPoint = "FoamArraySelectUShort")]
        private static extern int Foam32ArraySelectUShort(ref UInt16 pDest, IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam64", EntryPoint = "FoamArraySelectUShort")]
        private static extern int Foam64ArraySelectUShort(ref UInt16 pDest, IntPtr pName, int nIndex, params IntPtr[] dataunits);


        internal static int FoamArraySelectUShort(ref UInt16 pDest, IntPtr pName, int nIndex, params IntPtr[] dataunits)
        {
            if (Is64Bit)
                return Foam64ArraySelectUShort(ref pDest, pName, nIndex, dataunits);
            else
                return Foam32ArraySelectUShort(ref pDest, pName, nIndex, dataunits);
        }


        [DllImport("foam", EntryPoint = "FoamSelectLong", CharSet = CharSet.Ansi)]
        private static extern int Foam32SelectLong(ref Int32 pDest, IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam64", EntryPoint = "FoamSelectLong", CharSet = CharSet.Ansi)]
        private static extern int Foam64SelectLong(ref Int32 pDest, IntPtr pName, int nIndex, params IntPtr[] dataunits);


        [DllImport("foam", EntryPoint = "FoamArraySelectLong", CharSet = CharSet.Ansi)]
        private static extern int Foam32ArraySelectLong(ref Int32 pDest, IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam64", EntryPoint = "FoamArraySelectLong", CharSet = CharSet.Ansi)]
        private static extern int Foam64ArraySelectLong(ref Int32 pDest, IntPtr pName, int nIndex, params IntPtr[] dataunits);

        internal static int FoamArraySelectLong(ref Int32 pDest, IntPtr pName, int nIndex, params IntPtr[] dataunits)
        {
            if (Is64Bit)
                return Foam64ArraySelectLong(ref pDest, pName, nIndex, dataunits);
            else
                return Foam32ArraySelectLong(ref pDest, pName, nIndex, dataunits);
        }


        [DllImport("foam", EntryPoint = "FoamSelectULong")]
        private static extern int Foam32SelectULong(ref UInt32 pDest, IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam64", EntryPoint = "FoamSelectULong")]
        private static extern int Foam64SelectULong(ref UInt32 pDest, IntPtr pName, int nIndex, params IntPtr[] dataunits);


        [DllImport("foam", EntryPoint = "FoamArraySelectULong")]
        private static extern int Foam32ArraySelectULong(ref UInt32 pDest, IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam64", EntryPoint = "FoamArraySelectULong")]
        private static extern int Foam64ArraySelectULong(ref UInt32 pDest, IntPtr pName, int nIndex, params IntPtr[] dataunits);

        internal static int FoamArraySelectULong(ref UInt32 pDest, IntPtr pName, int nIndex, params IntPtr[] dataunits)
        {
            if (Is64Bit)
                return Foam64ArraySelectULong(ref pDest, pName, nIndex, dataunits);
            else
                return Foam32ArraySelectULong(ref pDest, pName, nIndex, dataunits);
        }


        [DllImport("foam", EntryPoint = "FoamSelectLongLong")]
        private static extern int Foam32SelectLongLong(ref Int64 pDest, IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam64", EntryPoint = "FoamSelectLongLong")]
        private static extern int Foam64SelectLongLong(ref Int64 pDest, IntPtr pName, int nIndex, params IntPtr[] dataunits);


        [DllImport("foam", EntryPoint = "FoamArraySelectLongLong")]
        private static extern int Foam32ArraySelectLongLong(ref Int64 pDest, IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam64", EntryPoint = "FoamArraySelectLongLong")]
        private static extern int Foam64ArraySelectLongLong(ref Int64 pDest, IntPtr pName, int nIndex, params IntPtr[] dataunits);

        internal static int FoamArraySelectLongLong(ref Int64 pDest, IntPtr pName, int nIndex, params IntPtr[] dataunits)
        {
            if (Is64Bit)
                return Foam64ArraySelectLongLong(ref pDest, pName, nIndex, dataunits);
            else
                return Foam32ArraySelectLongLong(ref pDest, pName, nIndex, dataunits);
        }


        [DllImport("foam", EntryPoint = "FoamSelectULongLong")]
        private static extern int Foam32SelectULongLong(ref UInt64 pDest, IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam64", EntryPoint = "FoamSelectULongLong")]
        private static extern int Foam64SelectULongLong(ref UInt64 pDest, IntPtr pName, int nIndex, params IntPtr[] dataunits);


        [DllImport("foam", EntryPoint = "FoamArraySelectULongLong")]
        private static extern int Foam32ArraySelectULongLong(ref UInt64 pDest, IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam64", EntryPoint = "FoamArraySelectULongLong")]
        private static extern int Foam64ArraySelectULongLong(ref UInt64 pDest, IntPtr pName, int nIndex, params IntPtr[] dataunits);

        internal static int FoamArraySelectULongLong(ref UInt64 pDest, IntPtr pName, int nIndex, params IntPtr[] dataunits)
        {
            if (Is64Bit)
                return Foam64ArraySelectULongLong(ref pDest, pName, nIndex, dataunits);
            else
                return Foam32ArraySelectULongLong(ref pDest, pName, nIndex, dataunits);
        }


        [DllImport("foam", EntryPoint = "FoamSelectFloat")]
        private static extern int Foam32SelectFloat(ref float pDest, IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam64", EntryPoint = "FoamSelectFloat")]
        private static extern int Foam64SelectFloat(ref float pDest, IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam", EntryPoint = "FoamArraySelectFloat")]
        private static extern int Foam32ArraySelectFloat(ref float pDest, IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam64", EntryPoint = "FoamArraySelectFloat")]
        private static extern int Foam64ArraySelectFloat(ref float pDest, IntPtr pName, int nIndex, params IntPtr[] dataunits);

        internal static int FoamArraySelectFloat(ref float pDest, IntPtr pName, int nIndex, params IntPtr[] dataunits)
        {
            if (Is64Bit)
                return Foam64ArraySelectFloat(ref pDest, pName, nIndex, dataunits);
            else
                return Foam32ArraySelectFloat(ref pDest, pName, nIndex, dataunits);
        }


        [DllImport("foam", EntryPoint = "FoamSelectDouble")]
        private static extern int Foam32SelectDouble(ref double pDest, IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam64", EntryPoint = "FoamSelectDouble")]
        private static extern int Foam64SelectDouble(ref double pDest, IntPtr pName, int nIndex, params IntPtr[] dataunits);


        [DllImport("foam", EntryPoint = "FoamArraySelectDouble")]
        private static extern int Foam32ArraySelectDouble(ref double pDest, IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam64", EntryPoint = "FoamArraySelectDouble")]
        private static extern int Foam64ArraySelectDouble(ref double pDest, IntPtr pName, int nIndex, params IntPtr[] dataunits);

        internal static int FoamArraySelectDouble(ref double pDest, IntPtr pName, int nIndex, params IntPtr[] dataunits)
        {
            if (Is64Bit)
                return Foam64ArraySelectDouble(ref pDest, pName, nIndex, dataunits);
            else
                return Foam32ArraySelectDouble(ref pDest, pName, nIndex, dataunits);
        }


        [DllImport("foam", EntryPoint = "FoamSelectString")]
        private static extern int Foam32SelectString(ref IntPtr ppDest, IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam64", EntryPoint = "FoamSelectString")]
        private static extern int Foam64SelectString(ref IntPtr ppDest, IntPtr pName, int nIndex, params IntPtr[] dataunits);


        [DllImport("foam", EntryPoint = "FoamSelectStringCrypt")]
        private static extern int Foam32SelectStringCrypt(ref IntPtr ppDest, IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam64", EntryPoint = "FoamSelectStringCrypt")]
        private static extern int Foam64SelectStringCrypt(ref IntPtr ppDest, IntPtr pName, int nIndex, params IntPtr[] dataunits);


        [DllImport("foam", EntryPoint = "FoamArraySelectString")]
        private static extern int Foam32ArraySelectString(ref IntPtr ppDest, IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam64", EntryPoint = "FoamArraySelectString")]
        private static extern int Foam64ArraySelectString(ref IntPtr ppDest, IntPtr pName, int nIndex, params IntPtr[] dataunits);


        internal static int FoamArraySelectString(ref IntPtr ppDest, IntPtr pName, int nIndex, params IntPtr[] dataunits)
        {
            if (Is64Bit)
                return Foam64ArraySelectString(ref ppDest, pName, nIndex, dataunits);
            else
                return Foam32ArraySelectString(ref ppDest, pName, nIndex, dataunits);
        }


        [DllImport("foam", EntryPoint = "FoamArraySelectStringCrypt")]
        private static extern int Foam32ArraySelectStringCrypt(ref IntPtr ppDest, IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam64", EntryPoint = "FoamArraySelectStringCrypt")]
        private static extern int Foam64ArraySelectStringCrypt(ref IntPtr ppDest, IntPtr pName, int nIndex, params IntPtr[] dataunits);

        internal static int FoamArraySelectStringCrypt(ref IntPtr ppDest, IntPtr pName, int nIndex, params IntPtr[] dataunits)
        {
            if (Is64Bit)
                return Foam64ArraySelectStringCrypt(ref ppDest, pName, nIndex, dataunits);
            else
                return Foam32ArraySelectStringCrypt(ref ppDest, pName, nIndex, dataunits);
        }


        [DllImport("foam", EntryPoint = "FoamSelectSubUnit")]
        private static extern IntPtr Foam32SelectSubUnit(IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam64", EntryPoint = "FoamSelectSubUnit")]
        private static extern IntPtr Foam64SelectSubUnit(IntPtr pName, int nIndex, params IntPtr[] dataunits);


        [DllImport("foam", EntryPoint = "FoamArraySelectSubUnit")]
        private static extern IntPtr Foam32ArraySelectSubUnit(IntPtr pName, int nIndex, params IntPtr[] dataunits);

        [DllImport("foam64", EntryPoint = "FoamArraySelectSubUnit")]
        private static extern IntPtr Foam64ArraySelectSubUnit(IntPtr pName, int nIndex, params IntPtr[] dataunits);


        internal static IntPtr FoamArraySelectSubUnit(IntPtr pName, int nIndex, params IntPtr[] dataunits)
        {
            if (Is64Bit)
                return Foam64ArraySelectSubUnit(pName, nIndex, dataunits);
            else
                return Foam32ArraySelectSubUnit(pName, nIndex, dataunits);
        }


        /// <summary>
        /// Returns FoamTypeInvalid once there are no more elements. pEnum is the cursor that
        /// FoamGetNextElement continues from.
        /// </summary>
        [DllImport("foam", EntryPoint = "FoamGetFirstElement")]
        private static extern FOAM_DATA_TYPE Foam32GetFirstElement(IntPtr hData, ref IntPtr ppMemberName, ref IntPtr pEnum);

        [DllImport("foam64", EntryPoint = "FoamGetFirstElement")]
        private static extern FOAM_DATA_TYPE Foam64GetFirstElement(IntPtr hData, ref IntPtr ppMemberName, ref IntPtr pEnum);

        internal static FOAM_DATA_TYPE FoamGetFirstElement(IntPtr hData, ref IntPtr ppMemberName, ref IntPtr pEnum)
        {
            if (Is64Bit)
                return Foam64GetFirstElement(hData, ref ppMemberName, ref pEnum);
            else
                return Foam32GetFirstElement(hData, ref ppMemberName, ref pEnum);
        }


        [DllImport("foam", EntryPoint = "FoamGetNextElement")]
        private static extern FOAM_DATA_TYPE Foam32GetNextElement(ref IntPtr ppMemberName, ref IntPtr pEnum);

        [DllImport("foam64", EntryPoint = "FoamGetNextElement")]
        private static extern FOAM_DATA_TYPE Foam64GetNextElement(ref IntPtr ppMemberName, ref IntPtr pEnum);

        internal static FOAM_DATA_TYPE FoamGetNextElement(ref IntPtr ppMemberName, ref IntPtr pEnum)
        {
            if (Is64Bit)
                return Foam64GetNextElement(ref ppMemberName, ref pEnum);
            else
                return Foam32GetNextElement(ref ppMemberName, ref pEnum);
        }


        /// <summary>
        /// A negative result means there is no further index. pEnum carries the position into
        /// FoamGetNextIndex.
        /// </summary>
        [DllImport("foam", EntryPoint = "FoamGetFirstIndex")]
        private static extern int Foam32GetFirstIndex(IntPtr hData, IntPtr pName, ref IntPtr pEnum);

        [DllImport("foam64", EntryPoint = "FoamGetFirstIndex")]
        private static extern int Foam64GetFirstIndex(IntPtr hData, IntPtr pName, ref IntPtr pEnum);

        internal static int FoamGetFirstIndex(IntPtr hData, IntPtr pName, ref IntPtr pEnum)
        {
            if (Is64Bit)
                return Foam64GetFirstIndex(hData, pName, ref pEnum);
            else
                return Foam32GetFirstIndex(hData, pName, ref pEnum);
        }


        [DllImport("foam", EntryPoint = "FoamGetNextIndex")]
        private static extern int Foam32GetNextIndex(ref IntPtr pEnum);

        [DllImport("foam64", EntryPoint = "FoamGetNextIndex")]
        private static extern int Foam64GetNextIndex(ref IntPtr pEnum);

        internal static int FoamGetNextIndex(ref IntPtr pEnum)
        {
            if (Is64Bit)
                return Foam64GetNextIndex(ref pEnum);
            else
                return Foam32GetNextIndex(ref pEnum);
        }


        [DllImport("foam", EntryPoint = "FoamGetElementType")]
        private static extern FOAM_DATA_TYPE Foam32GetElementType(IntPtr hData, IntPtr pName);

        [DllImport("foam64", EntryPoint = "FoamGetElementType")]
        private static extern FOAM_DATA_TYPE Foam64GetElementType(IntPtr hData, IntPtr pName);

        internal static FOAM_DATA_TYPE FoamGetElementType(IntPtr hData, IntPtr pName)
        {
            if (Is64Bit)
                return Foam64GetElementType(hData, pName);
            else
                return Foam32GetElementType(hData, pName);
        }


        /// <summary>
        /// A C# bool parameter is marshalled as a 4-byte BOOL by default.
        /// </summary>
        [DllImport("foam", EntryPoint = "FoamSetBool")]
        private static extern int Foam32SetBool(bool Src, IntPtr pName, int nIndex, IntPtr hData);

        [DllImport("foam64", EntryPoint = "FoamSetBool")]
        private static extern int Foam64SetBool(bool Src, IntPtr pName, int nIndex, IntPtr hData);

        internal static int FoamSetBool(bool Src, IntPtr pName, int nIndex, IntPtr hData)
        {
            if (Is64Bit)
                return Foam64SetBool(Src, pName, nIndex, hData);
            else
                return Foam32SetBool(Src, pName, nIndex, hData);
        }


        /// <summary>
        /// With the default ANSI character set, char is passed as a single ANSI byte.
        /// </summary>
        [DllImport("foam", EntryPoint = "FoamSetChar")]
        private static extern int Foam32SetChar(char Src, IntPtr pName, int nIndex, IntPtr hData);

        [DllImport("foam64", EntryPoint = "FoamSetChar")]
        private static extern int Foam64SetChar(char Src, IntPtr pName, int nIndex, IntPtr hData);

        internal static int FoamSetChar(char Src, IntPtr pName, int nIndex, IntPtr hData)
        {
            if (Is64Bit)
                return Foam64SetChar(Src, pName, nIndex, hData);
            else
                return Foam32SetChar(Src, pName, nIndex, hData);
        }


        [DllImport("foam", EntryPoint = "FoamSetUChar")]
        private static extern int Foam32SetUChar(byte Src, IntPtr pName, int nIndex, IntPtr hData);

        [DllImport("foam64", EntryPoint = "FoamSetUChar")]
        private static extern int Foam64SetUChar(byte Src, IntPtr pName, int nIndex, IntPtr hData);

        internal static int FoamSetUChar(byte Src, IntPtr pName, int nIndex, IntPtr hData)
        {
            if (Is64Bit)
                return Foam64SetUChar(Src, pName, nIndex, hData);
            else
                return Foam32SetUChar(Src, pName, nIndex, hData);
        }


        [DllImport("foam", EntryPoint = "FoamSetShort")]
        private static extern int Foam32SetShort(Int16 Src, IntPtr pName, int nIndex, IntPtr hData);

        [DllImport("foam64", EntryPoint = "FoamSetShort")]
        private static extern int Foam64SetShort(Int16 Src, IntPtr pName, int nIndex, IntPtr hData);

        internal static int FoamSetShort(Int16 Src, IntPtr pName, int nIndex, IntPtr hData)
        {
            if (Is64Bit)
                return Foam64SetShort(Src, pName, nIndex, hData);
            else
                return Foam32SetShort(Src, pName, nIndex, hData);
        }


        [DllImport("foam", EntryPoint = "FoamSetUShort")]
        private static extern int Foam32SetUShort(UInt16 Src, IntPtr pName, int nIndex, IntPtr hData);

        [DllImport("foam64", EntryPoint = "FoamSetUShort")]
        private static extern int Foam64SetUShort(UInt16 Src, IntPtr pName, int nIndex, IntPtr hData);

        internal static int FoamSetUShort(UInt16 Src, IntPtr pName, int nIndex, IntPtr hData)
        {
            if (Is64Bit)
                return Foam64SetUShort(Src, pName, nIndex, hData);
            else
                return Foam32SetUShort(Src, pName, nIndex, hData);
        }


        [DllImport("foam", EntryPoint = "FoamSetLong")]
        private static extern int Foam32SetLong(Int32 Src, IntPtr pName, int nIndex, IntPtr hData);

        [DllImport("foam64", EntryPoint = "FoamSetLong")]
        private static extern int Foam64SetLong(Int32 Src, IntPtr pName, int nIndex, IntPtr hData);

        internal static int FoamSetLong(Int32 Src, IntPtr pName, int nIndex, IntPtr hData)
        {
            if (Is64Bit)
                return Foam64SetLong(Src, pName, nIndex, hData);
            else
                return Foam32SetLong(Src, pName, nIndex, hData);
        }


        [DllImport("foam", EntryPoint = "FoamSetULong")]
        private static extern int Foam32SetULong(UInt32 Src, IntPtr pName, int nIndex, IntPtr hData);

        [DllImport("foam64", EntryPoint = "FoamSetULong")]
        private static extern int Foam64SetULong(UInt32 Src, IntPtr pName, int nIndex, IntPtr hData);

        internal static int FoamSetULong(UInt32 Src, IntPtr pName, int nIndex, IntPtr hData)
        {
            if (Is64Bit)
                return Foam64SetULong(Src, pName, nIndex, hData);
            else
                return Foam32SetULong(Src, pName, nIndex, hData);
        }


        [DllImport("foam", EntryPoint = "FoamSetLongLong")]
        private static extern int Foam32SetLongLong(Int64 Src, IntPtr pName, int nIndex, IntPtr hData);

        [DllImport("foam64", EntryPoint = "FoamSetLongLong")]
        private static extern int Foam64SetLongLong(Int64 Src, IntPtr pName, int nIndex, IntPtr hData);

        internal static int FoamSetLongLong(Int64 Src, IntPtr pName, int nIndex, IntPtr hData)
        {
            if (Is64Bit)
                return Foam64SetLongLong(Src, pName, nIndex, hData);
            else
                return Foam32SetLongLong(Src, pName, nIndex, hData);
        }


        [DllImport("foam", EntryPoint = "FoamSetULongLong")]
        private static extern int Foam32SetULongLong(UInt64 Src, IntPtr pName, int nIndex, IntPtr hData);

        [DllImport("foam64", EntryPoint = "FoamSetULongLong")]
        private static extern int Foam64SetULongLong(UInt64 Src, IntPtr pName, int nIndex, IntPtr hData);

        internal static int FoamSetULongLong(UInt64 Src, IntPtr pName, int nIndex, IntPtr hData)
        {
            if (Is64Bit)
                return Foam64SetULongLong(Src, pName, nIndex, hData);
            else
                return Foam32SetULongLong(Src, pName, nIndex, hData);
        }


        [DllImport("foam", EntryPoint = "FoamSetFloat")]
        private static extern int Foam32SetFloat(float Src, IntPtr pName, int nIndex, IntPtr hData);

        [DllImport("foam64", EntryPoint = "FoamSetFloat")]
        private static extern int Foam64SetFloat(float Src, IntPtr pName, int nIndex, IntPtr hData);

        internal static int FoamSetFloat(float Src, IntPtr pName, int nIndex, IntPtr hData)
        {
            if (Is64Bit)
                return Foam64SetFloat(Src, pName, nIndex, hData);
            else
                return Foam32SetFloat(Src, pName, nIndex, hData);
        }


        [DllImport("foam", EntryPoint = "FoamSetDouble")]
        private static extern int Foam32SetDouble(double Src, IntPtr pName, int nIndex, IntPtr hData);

        [DllImport("foam64", EntryPoint = "FoamSetDouble")]
        private static extern int Foam64SetDouble(double Src, IntPtr pName, int nIndex, IntPtr hData);

        internal static int FoamSetDouble(double Src, IntPtr pName, int nIndex, IntPtr hData)
        {
            if (Is64Bit)
                return Foam64SetDouble(Src, pName, nIndex, hData);
            else
                return Foam32SetDouble(Src, pName, nIndex, hData);
        }


        /// <summary>
        /// The string arrives as a pointer to ANSI text allocated by the caller, which frees it
        /// after the call.
        /// </summary>
        [DllImport("foam", EntryPoint = "FoamSetString")]
        private static extern int Foam32SetString(IntPtr pSrc, IntPtr pName, int nIndex, IntPtr hData);

        [DllImport("foam64", EntryPoint = "FoamSetString")]
        private static extern int Foam64SetString(IntPtr pSrc, IntPtr pName, int nIndex, IntPtr hData);

        internal static int FoamSetString(IntPtr pSrc, IntPtr pName, int nIndex, IntPtr hData)
        {
            if (Is64Bit)
                return Foam64SetString(pSrc, pName, nIndex, hData);
            else
                return Foam32SetString(pSrc, pName, nIndex, hData);
        }


        [DllImport("foam", EntryPoint = "FoamSetStringCrypt")]
        private static extern int Foam32SetStringCrypt(IntPtr pSrc, IntPtr pName, int nIndex, IntPtr hData);

        [DllImport("foam64", EntryPoint = "FoamSetStringCrypt")]
        private static extern int Foam64SetStringCrypt(IntPtr pSrc, IntPtr pName, int nIndex, IntPtr hData);

        internal static int FoamSetStringCrypt(IntPtr pSrc, IntPtr pName, int nIndex, IntPtr hData)
        {
            if (Is64Bit)
                return Foam64SetStringCrypt(pSrc, pName, nIndex, hData);
            else
                return Foam32SetStringCrypt(pSrc, pName, nIndex, hData);
        }


        /// <summary>
        /// SizeParamIndex = 1 ties the length of the marshalled array to lenSrc, so lenSrc must
        /// match the array length.
        /// </summary>
        [DllImport("foam", EntryPoint = "FoamSetBin")]
        private static extern int Foam32SetBin([MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] byte[] pSrc, Int32 lenSrc, IntPtr pName, int nIndex, IntPtr hData);

        [DllImport("foam64", EntryPoint = "FoamSetBin")]
        private static extern int Foam64SetBin([MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] byte[] pSrc, Int32 lenSrc, IntPtr pName, int nIndex, IntPtr hData);

        internal static int FoamSetBin(byte[] pSrc, Int32 lenSrc, IntPtr pName, int nIndex, IntPtr hData)
        {
            if (Is64Bit)
                return Foam64SetBin(pSrc, lenSrc, pName, nIndex, hData);
            else
                return Foam32SetBin(pSrc, lenSrc, pName, nIndex, hData);
        }


        [DllImport("foam", EntryPoint = "FoamSetBinCrypt")]
        private static extern int Foam32SetBinCrypt([MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] byte[] pSrc, Int32 lenSrc, IntPtr pName, int nIndex, IntPtr hData);

        [DllImport("foam64", EntryPoint = "FoamSetBinCrypt")]
        private static extern int Foam64SetBinCrypt([MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] byte[] pSrc, Int32 lenSrc, IntPtr pName, int nIndex, IntPtr hData);

        internal static int FoamSetBinCrypt(byte[] pSrc, Int32 lenSrc, IntPtr pName, int nIndex, IntPtr hData)
        {
            if (Is64Bit)
                return Foam64SetBinCrypt(pSrc, lenSrc, pName, nIndex, hData);
            else
                return Foam32SetBinCrypt(pSrc, lenSrc, pName, nIndex, hData);
        }


        /// <summary>
        /// The return value is used as the member count by getMemberCount.
        /// </summary>
        [DllImport("foam", EntryPoint = "FoamPackArray")]
        private static extern int Foam32PackArray(IntPtr hData, IntPtr pName);

        [DllImport("foam64", EntryPoint = "FoamPackArray")]
        private static extern int Foam64PackArray(IntPtr hData, IntPtr pName);

        internal static int FoamPackArray(IntPtr hData, IntPtr pName)
        {
            if (Is64Bit)
                return Foam64PackArray(hData, pName);
            else
                return Foam32PackArray(hData, pName);
        }


        [DllImport("foam", EntryPoint = "FoamSetFileByName")]
        private static extern int Foam32SetFileByName(IntPtr pPath, IntPtr pName, int nIndex, IntPtr hData);

        [DllImport("foam64", EntryPoint = "FoamSetFileByName")]
        private static extern int Foam64SetFileByName(IntPtr pPath, IntPtr pName, int nIndex, IntPtr hData);

        internal static int FoamSetFileByName(IntPtr pPath, IntPtr pName, int nIndex, IntPtr hData)
        {
            if (Is64Bit)
                return Foam64SetFileByName(pPath, pName, nIndex, hData);
            else
                return Foam32SetFileByName(pPath, pName, nIndex, hData);
        }


        [DllImport("foam", EntryPoint = "FoamSelectFileByName")]
        private static extern int Foam32SelectFileByName(IntPtr pPath, IntPtr pName, int nIndex, params IntPtr[] pData);

        [DllImport("foam64", EntryPoint = "FoamSelectFileByName")]
        private static extern int Foam64SelectFileByName(IntPtr pPath, IntPtr pName, int nIndex, params IntPtr[] pData);

        internal static int FoamSelectFileByName(IntPtr pPath, IntPtr pName, int nIndex, params IntPtr[] pData)
        {
            if (Is64Bit)
                return Foam64SelectFileByName(pPath, pName, nIndex, pData);
            else
                return Foam32SelectFileByName(pPath, pName, nIndex, pData);
        }


        [DllImport("foam", EntryPoint = "FoamArraySelectFileByName")]
        private static extern int Foam32ArraySelectFileByName(IntPtr pPath, IntPtr pName, int nIndex, params IntPtr[] pData);

        [DllImport("foam64", EntryPoint = "FoamArraySelectFileByName")]
        private static extern int Foam64ArraySelectFileByName(IntPtr pPath, IntPtr pName, int nIndex, params IntPtr[] pData);

        internal static int FoamArraySelectFileByName(IntPtr pPath, IntPtr pName, int nIndex, params IntPtr[] pData)
        {
            if (Is64Bit)
                return Foam64ArraySelectFileByName(pPath, pName, nIndex, pData);
            else
                return Foam32ArraySelectFileByName(pPath, pName, nIndex, pData);
        }


        #endregion



        #region properties

        /// <summary>
        /// When false, exceptions caught in the member functions are swallowed silently.
        /// </summary>
        private bool m_bDisplayErrors;
        /// <summary>
        /// determina whether errors are printed or not
        /// </summary>
        public bool DisplayErrors
        {
            get { return m_bDisplayErrors; }
            set { m_bDisplayErrors = value; }
        }

        /// <summary>
        /// Decides whether this wrapper frees the native object when it is reset or disposed. Only
        /// one wrapper per handle should have it set.
        /// </summary>
        private bool m_bAutodelete;
        /// <summary>
        /// determines whether the c++ object is automatically deleted when <b>this</b> goes out of scope or not
        /// </summary>
        public bool AutoDelete
        {
            get { return m_bAutodelete; }
            set { m_bAutodelete = value; }
        }


        /// <summary>
        /// IntPtr.Zero means "no object". All methods check this through isData() before calling
        /// native code.
        /// </summary>
        private IntPtr m_hData = IntPtr.Zero;
        /// <summary>
        /// returns the pointer to the actual c++ object
        /// </summary>
        public IntPtr Data
        {
            get { return m_hData; }
        }
        #endregion properties


        #region Constructors

        /// <summary>
        /// empty CsDataUnit
        /// </summary>
        public CsFoamDataUnit()
        {
            // A wrapper built this way is empty and owns nothing until a handle is created or set.
            m_bAutodelete = false;
            unsetDataUnit();
        }


        /// <summary>
        /// CsDataUnit that is implicitly created (or not) - auto delete not affected
        /// </summary>
        /// <param name="arg_bCreateDataUnit">if true, an empty c++ CFoamDataUnit object is created</param>
        public CsFoamDataUnit(bool arg_bCreateDataUnit)
        {
            // createDataUnit turns AutoDelete on when it succeeds. So a unit created by this
            // constructor is owned by the wrapper and freed on Dispose, while a wrapper built with
            // false stays empty and non-owning.
            m_bAutodelete = false;
            unsetDataUnit();
            if (arg_bCreateDataUnit)
                createDataUnit();
        }


        /// <summary>
        /// CsDataUnit that is implicitly created (or not) - auto delete set
        /// </summary>
        /// <param name="arg_bCreateDataUnit">if true, an empty c++ CFoamDataUnit object is created</param>
        /// <param name="arg_bAutoDelete">if true, the c++ object is automatically deleted when the reference variable goes out of scope</param>
        public CsFoamDataUnit(bool arg_bCreateDataUnit, bool arg_bAutoDelete)
        {
            // Order matters here. createDataUnit always switches AutoDelete on when it succeeds,
            // so the caller's choice is assigned after it. If the assignment came first, a created
            // unit would always be owned whatever arg_bAutoDelete says.
            unsetDataUnit();
            if (arg_bCreateDataUnit)
                createDataUnit();
            m_bAutodelete = arg_bAutoDelete;
        }


        /// <summary>
        /// CsDataUnit that takes a handle to a c++ CFoamDataUnit and wraps all functionality - autodelete not set
        /// </summary>
        /// <param name="arg_oSrcData">c++ object handle</param>
        public CsFoamDataUnit(IntPtr arg_oSrcData)
        {
            // The handle is wrapped without ownership. Dispose leaves it alone, and whoever
            // produced it stays responsible for freeing it.
            m_bAutodelete = false;
            m_hData = arg_oSrcData;
        }


        /// <summary>
        /// CsDataUnit that takes a c++ CFoamDataUnit and wraps all functionality - autodelete can be set right away
        /// </summary>
        /// <param name="arg_oSrcData">c++ object handle</param>
        /// <param name="arg_bAutodelete">if true, autodelete is set</param>
        public CsFoamDataUnit(IntPtr arg_oSrcData, bool arg_bAutodelete)
        {
            // With arg_bAutodelete true, this wrapper frees the handle on Dispose or reset. Only
            // one wrapper per handle may do so.
            m_bAutodelete = arg_bAutodelete;
            m_hData = arg_oSrcData;
        }


        /// <summary>
        /// CsDataUnit that make a deep copy of a source c++ CFoamDataUnit - autodelete not set, pointer points to new data
        /// </summary>
        /// <param name="arg_oSourceDataUnit">c++ object handle, rest is clear</param>
        public CsFoamDataUnit(CsFoamDataUnit arg_oSourceDataUnit)
        {
            // dupDataUnit sets AutoDelete to true when the copy succeeds. So despite the flag
            // being cleared first, a successful copy is owned by this wrapper.
            m_bAutodelete = false;
            unsetDataUnit();
            dupDataUnit(arg_oSourceDataUnit);
        }


        /// <summary>
        /// destructor - deletes the c++ object if the autodelete flag is set
        /// </summary>
        ~CsFoamDataUnit()
        {
            // The finalizer only reaches Dispose. The native object is freed there only if
            // AutoDelete is set, so wrappers around borrowed handles leave them alone on
            // collection.
            Dispose();
        }
        #endregion Constructors


        #region public member functions

        /// <summary>
        /// determines if <b>this</b> CsDataUnit wrapper has a pointer to a c++ object
        /// </summary>
        /// <returns>true or false</returns>
        public Boolean isData()
        {
            // Only checks for a non-zero handle, not whether the handle still refers to a live
            // object.
            return (m_hData != IntPtr.Zero);
        }

        /// <summary>
        /// determines is some pointer contains an object
        /// </summary>
        /// <param name="arg_hData">any object</param>
        /// <returns>true or false</returns>
        public static Boolean isData(IntPtr arg_hData)
        {
            return (arg_hData != IntPtr.Zero);
        }


        /// <summary>
        /// checks if there's an element with that name in the c++ CFoamDataUnit object
        /// </summary>
        /// <param name="arg_sMemberName">member name to test for</param>
        /// <returns>true or false</returns>
        public Boolean isElementSet(String arg_sMemberName)
        {
            return isElementSet(arg_sMemberName,0);
        }


        /// <summary>
        /// checks if there's an element at that index with that name in the c++ CFoamDataUnit object
        /// </summary>
        /// <param name="arg_sMemberName">member name to test for</param>
        /// <param name="arg_iIndex">field index to test for</param>
        /// <returns>true or false</returns>
        public Boolean isElementSet(String arg_sMemberName, int arg_iIndex)
        {
            int iCurrentIndex = arg_iIndex;
            String sCorrectMemberName;
            if ((sCorrectMemberName = getCorrectMemberName(arg_sMemberName, arg_iIndex, ref iCurrentIndex)) != null)
            {
                // An index of -1 is treated as index 0 for this check.
                if (iCurrentIndex == -1)
                    iCurrentIndex = 0;

                // Each walk needs its own cursor, starting from NULLEnumHandle.
                IntPtr oEnum = NULLEnumHandle;
                int iIndex = getFirstIndex(sCorrectMemberName, ref oEnum);
                // Indexes can be sparse, so the member's indexes are walked until the wanted one
                // turns up or the walk returns -1.
                while ((iIndex != -1) && (iIndex != iCurrentIndex))
                    iIndex = getNextIndex(sCorrectMemberName, ref oEnum);
                if (sCorrectMemberName != arg_sMemberName)
                    sCorrectMemberName = null;
                return (iIndex == iCurrentIndex);
            }
            else
                return false;
        }

        /// <summary>
        /// Dump <b>this</b> CsDataUnit wrapper object - all children are dumped, too
        /// </summary>
        public void Dump()
        {
            if (isData())
            {
                Console.WriteLine("(\n");
                EnumDataUnit(m_hData, 1);
                Console.WriteLine(")\n");
            }
        }


        /// <summary>
        /// in-string buffer
        /// </summary>
        private String m_buf;

        /// <summary>
        /// dumps into a member variable & returns that string
        /// </summary>
        /// <returns>the member variable's string content</returns>
        public String DumpBuf()
        {
            // Without data the buffer is not rebuilt, so this returns the text of the last
            // successful dump, or null if there never was one.
            if (isData())
            {
                // The buffer is rebuilt from scratch on each call, with CRLF line ends, unlike
                // Dump which writes to the console.
                m_buf = "(\r\n";
                EnumDataUnitBuf(ref m_buf, m_hData, 1);
                m_buf += ")\r\n";
            }
            return m_buf;
        }

        /// <summary>
        /// private recursive function that displays one array with all its children to the console
        /// </summary>
        /// <param name="arg_hData">data unit to enumerate</param>
        /// <param name="arg_sName">member name</param>
        /// <param name="arg_Type">self-explaining</param>
        /// <param name="arg_iIndent">self-explaining</param>
        internal static void EnumArray(IntPtr arg_hData, String arg_sName, FOAM_DATA_TYPE arg_Type, int arg_iIndent)
        {
            IntPtr oEnum = NULLEnumHandle;
            IntPtr pDestDataUnit;
            String sType;
            int iIndex;
            int i;
            Int32 iBoolSel = 0;
            Int16 iShortSel = 0;
            UInt16 iUShortSel = 0;
            Int32 iLongSel = 0;
            UInt32 iULongSel = 0;
            Int64 iLongLongSel = 0;
            UInt64 iULongLongSel = 0;
            double dDoubleSel = 0;
            float fFloatSel = 0;
            byte iByteSel = 0;
            IntPtr ppCharDest = IntPtr.Zero;

            IntPtr pMemberName = Marshal.StringToHGlobalAnsi(arg_sName);

            // FoamTypeDataUnit has no label here and prints as "?????". Its contents are still
            // listed by the case further down.
            switch (arg_Type)
            {
                case FOAM_DATA_TYPE.FoamTypeBool:
                    sType = "BOOL"; break;
                case FOAM_DATA_TYPE.FoamTypeChar:
                    sType = "CHAR"; break;
                case FOAM_DATA_TYPE.FoamTypeUChar:
                    sType = "UCHAR"; break;
                case FOAM_DATA_TYPE.FoamTypeShort:
                    sType = "SHORT"; break;
                case FOAM_DATA_TYPE.FoamTypeUShort:
                    sType = "USHORT"; break;
                case FOAM_DATA_TYPE.FoamTypeLong:
                    sType = "LONG"; break;
                case FOAM_DATA_TYPE.FoamTypeULong:
                    sType = "ULONG"; break;
                case FOAM_DATA_TYPE.FoamTypeLongLong:
                    sType = "LONGLONG"; break;
                case FOAM_DATA_TYPE.FoamTypeULongLong:
                    sType = "ULONGLONG"; break;
                case FOAM_DATA_TYPE.FoamTypeFloat:
                    sType = "FLOAT"; break;
                case FOAM_DATA_TYPE.FoamTypeDouble:
                    sType = "DOUBLE"; break;
                case FOAM_DATA_TYPE.FoamTypeString:
                    sType = "STRING"; break;
                case FOAM_DATA_TYPE.FoamTypeStringCrypt:
                    sType = "STRINGCRYPT"; break;
                case FOAM_DATA_TYPE.FoamTypeFile:
                    sType = "FILE"; break;
                case FOAM_DATA_TYPE.FoamTypeBin:
                    sType = "BINARY"; break;
                case FOAM_DATA_TYPE.FoamTypeStruct:
                    sType = "STRUCT"; break;
                default:
                    sType = "?????"; break;
            }

            // 4 spaces per level. Example: level 2 gives 8 spaces.
            for (i = 0; i < arg_iIndent * 4; ++i)
                Console.Write(' ');
            Console.Write("{0} {1}: ", sType, arg_sName);

            try
            {
                // The loop ends when the index walk returns a negative value. File and Bin members
                // have no case below, so only their header and ";" are printed.
                for (iIndex = FoamGetFirstIndex(arg_hData, pMemberName, ref oEnum); iIndex >= 0; iIndex = FoamGetNextIndex(ref oEnum))
                {
                    switch (arg_Type)
                    {
                        case FOAM_DATA_TYPE.FoamTypeBool:
                            // The value is the Int32 read back, so it prints as a number rather
                            // than as True or False.
                            if (FoamArraySelectBool(ref iBoolSel, pMemberName, iIndex, arg_hData, NULLDataUnit) > 0)
                                Console.Write("{0} ", iBoolSel.ToString().ToUpper());
                            break;
                        case FOAM_DATA_TYPE.FoamTypeChar:
                            if (FoamArraySelectChar(ref ppCharDest, pMemberName, iIndex, arg_hData, NULLDataUnit) > 0)
                            {
                                // sType is reused to hold the value. The type label has already
                                // been written, so overwriting it does no harm.
                                sType = Marshal.PtrToStringAnsi(ppCharDest);
                                Console.Write("{0} ", sType);
                            }
                            break;
                        case FOAM_DATA_TYPE.FoamTypeUChar:
                            if (FoamArraySelectUChar(ref iByteSel, pMemberName, iIndex, arg_hData, NULLDataUnit) > 0)
                            {
                                sType = iByteSel.ToString();
                                Console.Write("{0} ", sType);
                            }
                            break;
                        case FOAM_DATA_TYPE.FoamTypeShort:
                            if (FoamArraySelectShort(ref iShortSel, pMemberName, iIndex, arg_hData, NULLDataUnit) > 0)
                                Console.Write("{0} ", iShortSel.ToString());
                            break;
                        case FOAM_DATA_TYPE.FoamTypeUShort:
                            if (FoamArraySelectUShort(ref iUShortSel, pMemberName, iIndex, arg_hData, NULLDataUnit) > 0)
                                Console.Write("{0} ", iUShortSel.ToString());
                            break;
                        case FOAM_DATA_TYPE.FoamTypeLong:
                            if (FoamArraySelectLong(ref iLongSel, pMemberName, iIndex, arg_hData, NULLDataUnit) > 0)
                                Console.Write("{0} ", iLongSel.ToString());
                            break;
                        case FOAM_DATA_TYPE.FoamTypeULong:
                            if (FoamArraySelectULong(ref iULongSel, pMemberName, iIndex, arg_hData, NULLDataUnit) > 0)
                                Console.Write("{0} ", iULongSel.ToString());
                            break;
                        case FOAM_DATA_TYPE.FoamTypeLongLong:
                            if (FoamArraySelectLongLong(ref iLongLongSel, pMemberName, iIndex, arg_hData, NULLDataUnit) > 0)
                                Console.Write("{0} ", iLongLongSel.ToString());
                            break;
                        case FOAM_DATA_TYPE.FoamTypeULongLong:
                            if (FoamArraySelectULongLong(ref iULongLongSel, pMemberName, iIndex, arg_hData, NULLDataUnit) > 0)
                                Console.Write("{0} ", iULongLongSel.ToString());
                            break;
                        case FOAM_DATA_TYPE.FoamTypeFloat:
                            if (FoamArraySelectFloat(ref fFloatSel, pMemberName, iIndex, arg_hData, NULLDataUnit) > 0)
                                Console.Write("{0} ", fFloatSel);
                            break;
                        case FOAM_DATA_TYPE.FoamTypeDouble:
                            if (FoamArraySelectDouble(ref dDoubleSel, pMemberName, iIndex, arg_hData, NULLDataUnit) > 0)
                                Console.Write("{0} ", dDoubleSel.ToString());
                            break;
                        case FOAM_DATA_TYPE.FoamTypeString:
                            if (FoamArraySelectString(ref ppCharDest, pMemberName, iIndex, arg_hData, NULLDataUnit) > 0)
                            {
                                sType = Marshal.PtrToStringAnsi(ppCharDest);
                                Console.Write("\"{0}\" ", sType);
                            }
                            break;
                        case FOAM_DATA_TYPE.FoamTypeStringCrypt:
                            if (FoamArraySelectStringCrypt(ref ppCharDest, pMemberName, iIndex, arg_hData, NULLDataUnit) > 0)
                            {
                                sType = Marshal.PtrToStringAnsi(ppCharDest);
                                Console.Write("\"{0}\" ", sType);
                            }
                            break;
                        case FOAM_DATA_TYPE.FoamTypeStruct:
                        case FOAM_DATA_TYPE.FoamTypeDataUnit:
                            // The first sub unit shares the line with the header. Later ones start
                            // indented one level deeper.
                            if (iIndex > 0)
                            {
                                for (i = 0; i < arg_iIndent * 4 + 4; ++i)
                                    Console.Write(' ');
                            }
                            Console.Write("( ");
                            // Every select call in this file passes the unit followed by
                            // NULLDataUnit, so the handle list always ends in a zero handle.
                            pDestDataUnit = FoamArraySelectSubUnit(pMemberName, iIndex, arg_hData, NULLDataUnit);
                            if (isData(pDestDataUnit))
                                EnumDataUnit(pDestDataUnit, arg_iIndent + 1);
                            for (i = 0; i < arg_iIndent * 4 + 4; ++i)
                                Console.Write(' ');
                            Console.WriteLine(")");
                            break;
                    }
                }

                Console.WriteLine(";");
            }
            catch (Exception oExc)
            {
                CsFec.DisplayError(oExc);
            }

            // The catch above does not rethrow, so the name buffer is freed here after a failure
            // too.
            Marshal.FreeHGlobal(pMemberName);
        }




        /// <summary>
        /// private recursive function that displays one array with all its children to a string stream/buffer
        /// </summary>
        /// <param name="arg_sBuf">self-explaining</param>
        /// <param name="arg_hData">data unit to enumerate</param>
        /// <param name="arg_sName">member name</param>
        /// <param name="arg_Type">self-explaining</param>
        /// <param name="arg_iIndent">self-explaining</param>
        internal static void EnumArrayBuf(ref String arg_sBuf, IntPtr arg_hData, String arg_sName, FOAM_DATA_TYPE arg_Type, int arg_iIndent)
        {
            IntPtr oEnum = NULLEnumHandle;
            IntPtr pDestDataUnit;
            String sType;
            int iIndex;
            int i;
            Int32 iBoolSel = 0;
            Int16 iShortSel = 0;
            UInt16 iUShortSel = 0;
            Int32 iLongSel = 0;
            UInt32 iULongSel = 0;
            Int64 iLongLongSel = 0;
            UInt64 iULongLongSel = 0;
            double dDoubleSel = 0;
            float fFloatSel = 0;
            byte iByteSel = 0;
            IntPtr ppCharDest = IntPtr.Zero;

            IntPtr pMemberName = Marshal.StringToHGlobalAnsi(arg_sName);

            // Output is appended to the text already in the buffer. The buffer is written back at
            // the end, so successive members accumulate in one string.
            StringBuilder sbDat = new StringBuilder(arg_sBuf);

            switch (arg_Type)
            {
                case FOAM_DATA_TYPE.FoamTypeBool:
                    sType = "BOOL"; break;
                case FOAM_DATA_TYPE.FoamTypeChar:
                    sType = "CHAR"; break;
                case FOAM_DATA_TYPE.FoamTypeUChar:
                    sType = "UCHAR"; break;
                case FOAM_DATA_TYPE.FoamTypeShort:
                    sType = "SHORT"; break;
                case FOAM_DATA_TYPE.FoamTypeUShort:
                    sType = "USHORT"; break;
                case FOAM_DATA_TYPE.FoamTypeLong:
                    sType = "LONG"; break;
                case FOAM_DATA_TYPE.FoamTypeULong:
                    sType = "ULONG"; break;
                case FOAM_DATA_TYPE.FoamTypeLongLong:
                    sType = "LONGLONG"; break;
                case FOAM_DATA_TYPE.FoamTypeULongLong:
                    sType = "ULONGLONG"; break;
                case FOAM_DATA_TYPE.FoamTypeFloat:
                    sType = "FLOAT"; break;
                case FOAM_DATA_TYPE.FoamTypeDouble:
                    sType = "DOUBLE"; break;
                case FOAM_DATA_TYPE.FoamTypeString:
                    sType = "STRING"; break;
                case FOAM_DATA_TYPE.FoamTypeStringCrypt:
                    sType = "STRINGCRYPT"; break;
                case FOAM_DATA_TYPE.FoamTypeFile:
                    sType = "FILE"; break;
                case FOAM_DATA_TYPE.FoamTypeBin:
                    sType = "BINARY"; break;
                case FOAM_DATA_TYPE.FoamTypeStruct:
                    sType = "STRUCT"; break;
                case FOAM_DATA_TYPE.FoamTypeDataUnit:
                    sType = "DATAUNIT"; break;
                default:
                    sType = "?????"; break;
            }

            for (i = 0; i < arg_iIndent * 4; ++i)
                sbDat.Append(" ");
            sbDat.AppendFormat("{0} {1}: ", sType, arg_sName);

            try
            {
                for (iIndex = FoamGetFirstIndex(arg_hData, pMemberName, ref oEnum); iIndex >= 0; iIndex = FoamGetNextIndex(ref oEnum))
                {
                    switch (arg_Type)
                    {
                        case FOAM_DATA_TYPE.FoamTypeBool:
                            if (FoamArraySelectBool(ref iBoolSel, pMemberName, iIndex, arg_hData, NULLDataUnit) > 0)
                                sbDat.AppendFormat("{0} ", iBoolSel.ToString().ToUpper());
                            break;
                        case FOAM_DATA_TYPE.FoamTypeChar:
                            if (FoamArraySelectChar(ref ppCharDest, pMemberName, iIndex, arg_hData, NULLDataUnit) > 0)
                            {
                                sType = Marshal.PtrToStringAnsi(ppCharDest);
                                sbDat.AppendFormat("{0} ", sType);
                            }
                            break;
                        case FOAM_DATA_TYPE.FoamTypeUChar:
                            if (FoamArraySelectUChar(ref iByteSel, pMemberName, iIndex, arg_hData, NULLDataUnit) > 0)
                            {
                                sType = iByteSel.ToString();
                                sbDat.AppendFormat("{0} ", sType);
                            }
                            break;
                        case FOAM_DATA_TYPE.FoamTypeShort:
                            if (FoamArraySelectShort(ref iShortSel, pMemberName, iIndex, arg_hData, NULLDataUnit) > 0)
                                sbDat.AppendFormat("{0} ", iShortSel);
                            break;
                        case FOAM_DATA_TYPE.FoamTypeUShort:
                            if (FoamArraySelectUShort(ref iUShortSel, pMemberName, iIndex, arg_hData, NULLDataUnit) > 0)
                                sbDat.AppendFormat("{0} ", iUShortSel);
                            break;
                        case FOAM_DATA_TYPE.FoamTypeLong:
                            if (FoamArraySelectLong(ref iLongSel, pMemberName, iIndex, arg_hData, NULLDataUnit) > 0)
                                sbDat.AppendFormat("{0} ", iLongSel);
                            break;
                        case FOAM_DATA_TYPE.FoamTypeULong:
                            if (FoamArraySelectULong(ref iULongSel, pMemberName, iIndex, arg_hData, NULLDataUnit) > 0)
                                sbDat.AppendFormat("{0} ", iULongSel);
                            break;
                        case FOAM_DATA_TYPE.FoamTypeLongLong:
                            if (FoamArraySelectLongLong(ref iLongLongSel, pMemberName, iIndex, arg_hData, NULLDataUnit) > 0)
                                sbDat.AppendFormat("{0} ", iLongLongSel);
                            break;
                        case FOAM_DATA_TYPE.FoamTypeULongLong:
                            if (FoamArraySelectULongLong(ref iULongLongSel, pMemberName, iIndex, arg_hData, NULLDataUnit) > 0)
                                sbDat.AppendFormat("{0} ", iULongLongSel);
                            break;
                        case FOAM_DATA_TYPE.FoamTypeFloat:
                            if (FoamArraySelectFloat(ref fFloatSel, pMemberName, iIndex, arg_hData, NULLDataUnit) > 0)
                                sbDat.AppendFormat("{0} ", fFloatSel);
                            break;
                        case FOAM_DATA_TYPE.FoamTypeDouble:
                            if (FoamArraySelectDouble(ref dDoubleSel, pMemberName, iIndex, arg_hData, NULLDataUnit) > 0)
                                sbDat.AppendFormat("{0} ", dDoubleSel);
                            break;
                        case FOAM_DATA_TYPE.FoamTypeString:
                            if (FoamArraySelectString(ref ppCharDest, pMemberName, iIndex, arg_hData, NULLDataUnit) > 0)
                            {
                                sType = Marshal.PtrToStringAnsi(ppCharDest);
                                sbDat.AppendFormat("\"{0}\" ", sType);
                            }
                            break;
                        case FOAM_DATA_TYPE.FoamTypeStringCrypt:
                            if (FoamArraySelectStringCrypt(ref ppCharDest, pMemberName, iIndex, arg_hData, NULLDataUnit) > 0)
                            {
                                sType = Marshal.PtrToStringAnsi(ppCharDest);
                                sbDat.AppendFormat("\"{0}\" ", sType);
                            }
                            break;
                        case FOAM_DATA_TYPE.FoamTypeStruct:
                        case FOAM_DATA_TYPE.FoamTypeDataUnit:
                            // Each nested unit starts on a new line, with its brackets indented to
                            // the current level.
                            sbDat.AppendLine();
                            for (i = 0; i < arg_iIndent * 4; ++i)
                                sbDat.Append(" ");
                            sbDat.Append("(");
                            sbDat.AppendLine();
                            pDestDataUnit = FoamArraySelectSubUnit(pMemberName, iIndex, arg_hData, NULLDataUnit);
                            if (isData(pDestDataUnit))
                            {
                                // Nested units are written into a fresh string and then appended.
                                // Passing the outer buffer in would copy its existing content a
                                // second time.
                                String sTemp = String.Empty;
                                EnumDataUnitBuf(ref sTemp, pDestDataUnit, arg_iIndent + 1);
                                sbDat.Append(sTemp);
                            }
                            // The closing bracket gets the same indent as the opening one, 4
                            // spaces per level.
                            for (i = 0; i < arg_iIndent * 4; ++i)
                                sbDat.Append(" ");
                            sbDat.Append(")");
                            break;
                    }
                }

                sbDat.Append(";");
                sbDat.AppendLine();
            }
            catch (Exception oExc)
            {
                CsFec.DisplayError(oExc);
            }

            // The catch above does not rethrow, so the name buffer is freed after a failure too.
            Marshal.FreeHGlobal(pMemberName);

            // The buffer is written back even after an exception, so the output gathered up to
            // that point is kept.
            arg_sBuf = sbDat.ToString();
        }



        /// <summary>
        /// all-iterating function that displays all contents of a c++ CFoamDataUnit object
        /// </summary>
        /// <param name="arg_hData">c++ object to enumerate</param>
        /// <param name="arg_iIndent">indentation, usually 0 for function calling</param>
        public static void EnumDataUnit(IntPtr arg_hData, int arg_iIndent)
        {
            FOAM_DATA_TYPE nType;
            IntPtr oEnum = NULLEnumHandle;
            IntPtr hArrayName;
            String sArrayName;

            hArrayName = IntPtr.Zero;

            try
            {
                // FoamTypeInvalid ends the walk. The cursor starts at NULLEnumHandle and is moved
                // on by each next call.
                for (nType = FoamGetFirstElement(arg_hData, ref hArrayName, ref oEnum);
                     nType != FOAM_DATA_TYPE.FoamTypeInvalid;
                     nType = FoamGetNextElement(ref hArrayName, ref oEnum))
                {

                    // The name pointer comes from the native side and is copied as ANSI text. It
                    // is not freed here.
                    sArrayName = Marshal.PtrToStringAnsi(hArrayName);
                    EnumArray(arg_hData, sArrayName, nType, arg_iIndent);
                }
            }
            catch (Exception oExc)
            {
                CsFec.DisplayError(oExc);
            }
        }


        /// <summary>
        /// all-iterating function that displays all contents of a c++ CFoamDataUnit object into a string
        /// </summary>
        /// <param name="arg_sBuf">the string/buffer where the contents are stored to</param>
        /// <param name="arg_hData">the c++ object to enumerate</param>
        /// <param name="arg_iIndent">indentation, usually 0 for function calling</param>
        public static void EnumDataUnitBuf(ref String arg_sBuf, IntPtr arg_hData, int arg_iIndent)
        {
            FOAM_DATA_TYPE nType;
            IntPtr oEnum = NULLEnumHandle;
            IntPtr hArrayName;
            String sArrayName;

            hArrayName = IntPtr.Zero;

            try
            {
                // Same walk as EnumDataUnit. Each member's text is appended to arg_sBuf.
                for (nType = FoamGetFirstElement(arg_hData, ref hArrayName, ref oEnum);
                     nType != FOAM_DATA_TYPE.FoamTypeInvalid;
                     nType = FoamGetNextElement(ref hArrayName, ref oEnum))
                {

                    sArrayName = Marshal.PtrToStringAnsi(hArrayName);
                    EnumArrayBuf(ref arg_sBuf, arg_hData, sArrayName, nType, arg_iIndent);
                }
            }
            catch
            {
                // On any exception the whole buffer is replaced by the error string, and the
                // output gathered so far is lost.
                arg_sBuf = CsFec.GetErrorString();
            }
        }

        #region getXXXX() functions

        /// <summary>
        /// returns the handle to the wrapped c++ object
        /// </summary>
        /// <returns>handle to the c++ CFoamDataUnit object</returns>
        public IntPtr getDataUnit()
        {
            return m_hData;
        }

        /// <summary>
        /// Get a subunit at name, the subunit is a c++ created object and assigned to a new / another CsDataUnit wrapper object
        /// </summary>
        /// <param name="arg_sName">name member to look after</param>
        /// <param name="arg_roTargetDataUnit">CsDataUnit that wraps the sub data object</param>
        /// <returns>true or false</returns>
        public bool getSubUnit(String arg_sName, ref CsFoamDataUnit arg_roTargetDataUnit)
        {
            return getSubUnit(arg_sName, 0, ref arg_roTargetDataUnit);
        }

        /// <summary>
        /// Get a subunit at name and index, the subunit is a c++ created object and assigned to a new / another CsDataUnit wrapper object
        /// </summary>
        /// <param name="arg_sName">name member to look after</param>
        /// <param name="arg_iIndex">index</param>
        /// <param name="arg_roTargetDataUnit">CsDataUnit that wraps the sub data object</param>
        /// <returns>true or false</returns>
        public bool getSubUnit(String arg_sName, int arg_iIndex, ref CsFoamDataUnit arg_roTargetDataUnit)
        {
            // Without data, false is returned and the target is left untouched.
            if (isData())
                try
                {
                    IntPtr pMemberName = Marshal.StringToHGlobalAnsi(arg_sName);
                    // setDataUnit first resets the target, so an object the target owned is freed
                    // here. The handle is only replaced after that. If no sub unit exists, the
                    // target is left empty and the method returns false. A null target throws
                    // inside the try, which the catch handles.
                    arg_roTargetDataUnit.setDataUnit(FoamArraySelectSubUnit(pMemberName, arg_iIndex, m_hData, NULLDataUnit));
                    Marshal.FreeHGlobal(pMemberName);
                    if (arg_roTargetDataUnit.isData())
                    {
                        // The sub unit is reached through this unit. Turning AutoDelete off means
                        // disposing the target wrapper never frees a handle that this unit still
                        // holds. It matters because the target's flag may still be true from its
                        // previous object.
                        arg_roTargetDataUnit.AutoDelete = false;
                        return true;
                    }
                    return false;
                }
                catch (Exception oExc)
                {
                    if (DisplayErrors)
                        CsFec.DisplayError(oExc);
                }
            return false;
        }



        /// <summary>
        /// Get a subunit at name and index, the subunit is a c++ created object - the plain IntPtr to it is returned
        /// </summary>
        /// <param name="arg_sName">name member to look after</param>
        /// <returns>handle to the new data unit</returns>
        public IntPtr getSubUnit(String arg_sName)
        {
            return getSubUnit(arg_sName, 0);
        }

        /// <summary>
        /// Get a subunit at name and index, the subunit is a c++ created object - the plain IntPtr to it is returned
        /// </summary>
        /// <param name="arg_sName">name member to look after</param>
        /// <param name="arg_iIndex">index</param>
        /// <returns>handle to the new data unit</returns>
        public IntPtr getSubUnit(String arg_sName, int arg_iIndex)
        {
            IntPtr pMemberName, hSubUnit;
            if (isData())
                try
                {
                    pMemberName = Marshal.StringToHGlobalAnsi(arg_sName);
                    // The raw handle is returned. To wrap it, leave AutoDelete off, as the ref
                    // overload does, because the sub unit stays inside this unit.
                    hSubUnit = FoamArraySelectSubUnit(pMemberName, arg_iIndex, m_hData, NULLDataUnit);
                    Marshal.FreeHGlobal(pMemberName);
                    return hSubUnit;
                }
                catch (Exception oExc)
                {
                    if (DisplayErrors)
                        CsFec.DisplayError(oExc);
                }

            return NULLDataUnit;
        }



        /// <summary>
        /// Get a Bool value, if there's no pre-defined value the default value is returned
        /// </summary>
        /// <param name="arg_sName">member variable name</param>
        /// <param name="arg_bDefault">value to use if all else fails</param>
        /// <param name="arg_piErrStore">compare with c++ FOAM_NOERROR</param>
        /// <returns>destination variable</returns>
        /// All further functions work like this, just that the variable type to select from is different
        public Boolean getBool(String arg_sName, Boolean arg_bDefault, ref int arg_piErrStore)
        {
            return getBool(arg_sName, arg_bDefault, ref arg_piErrStore, 0);
        }

        /// <summary>
        /// Get a Bool value, if there's no pre-defined value the default value is returned
        /// </summary>
        /// <param name="arg_sName">member variable name</param>
        /// <param name="arg_bDefault">value to use if all else fails</param>
        /// <param name="arg_piErrStore">compare with c++ FOAM_NOERROR</param>
        /// <param name="arg_iIndex">field index</param>
        /// <returns>destination variable</returns>
        public Boolean getBool(String arg_sName, Boolean arg_bDefault, ref int arg_piErrStore, int arg_iIndex)
        {
            // Without data the default is returned and arg_piErrStore is left as it was.
            if (!isData())
                return arg_bDefault;
            // The native side writes an Int32 here rather than a bool.
            Int32 nDest = 0;

            try
            {
                IntPtr pMemberName = Marshal.StringToHGlobalAnsi(arg_sName);
                arg_piErrStore = FoamArraySelectBool(ref nDest, pMemberName, arg_iIndex, m_hData, NULLDataUnit);
                Marshal.FreeHGlobal(pMemberName);
            }
            catch (Exception oExc)
            {
                if (DisplayErrors)
                    CsFec.DisplayError(oExc);
            }

            // Rule shared by all getters: an error code of 0 means failure and gives the default,
            // and any other value means the value was read. If the select throws, arg_piErrStore
            // keeps whatever the caller passed in. If there is no data, it is not written at all.
            // Callers should therefore set it before the call.
            if (arg_piErrStore == 0)
                return arg_bDefault;
            else
                return (nDest != 0);
        }



        /// <summary>
        /// Get a Char value, if there's no pre-defined value the default value is returned
        /// </summary>
        /// <param name="arg_sName">member variable name</param>
        /// <param name="arg_cDefault">value to use if all else fails</param>
        /// <param name="arg_piErrStore">compare with c++ FOAM_NOERROR</param>
        /// <returns>destination variable</returns>
        public char getChar(String arg_sName, char arg_cDefault, ref int arg_piErrStore)
        {
            return getChar(arg_sName, arg_cDefault, ref arg_piErrStore, 0);
        }

        /// <summary>
        /// Get a Char value, if there's no pre-defined value the default value is returned
        /// </summary>
        /// <param name="arg_sName">member variable name</param>
        /// <param name="arg_cDefault">value to use if all else fails</param>
        /// <param name="arg_piErrStore">compare with c++ FOAM_NOERROR</param>
        /// <param name="arg_iIndex">field index</param>
        /// <returns>destination variable</returns>
        public char getChar(String arg_sName, char arg_cDefault, ref int arg_piErrStore, int arg_iIndex)
        {
            if (!isData())
                return arg_cDefault;
            IntPtr pDest = IntPtr.Zero;

            try
            {
                IntPtr pMemberName = Marshal.StringToHGlobalAnsi(arg_sName);
                arg_piErrStore = FoamArraySelectChar(ref pDest, pMemberName, arg_iIndex, m_hData, NULLDataUnit);
                Marshal.FreeHGlobal(pMemberName);
            }
            catch (Exception oExc)
            {
                if (DisplayErrors)
                    CsFec.DisplayError(oExc);
            }

            if (arg_piErrStore == 0)
                return arg_cDefault;
            else
            {
                // The select returns a pointer to ANSI text, and only its first character is used.
                // A zero pointer gives a null string and so the default. Empty text is a stored NUL.
                String sDest = Marshal.PtrToStringAnsi(pDest);
                if (sDest != null)
                    return (sDest.Length > 0) ? sDest.ToCharArray()[0] : '\0';
                else
                    return arg_cDefault;
            }
        }



        /// <summary>
        /// Get a UChar value, if there's no pre-defined value the default value is returned
        /// </summary>
        /// <param name="arg_sName">member variable name</param>
        /// <param name="arg_cDefault">value to use if all else fails</param>
        /// <param name="arg_piErrStore">compare with c++ FOAM_NOERROR</param>
        /// <returns>destination variable</returns>
        public byte getUChar(String arg_sName, byte arg_cDefault, ref int arg_piErrStore)
        {
            return getUChar(arg_sName, arg_cDefault, ref arg_piErrStore, 0);
        }

        /// <summary>
        /// Get a UChar value, if there's no pre-defined value the default value is returned
        /// </summary>
        /// <param name="arg_sName">member variable name</param>
        /// <param name="arg_cDefault">value to use if all else fails</param>
        /// <param name="arg_piErrStore">compare with c++ FOAM_NOERROR</param>
        /// <param name="arg_iIndex">field index</param>
        /// <returns>destination variable</returns>
        public byte getUChar(String arg_sName, byte arg_cDefault, ref int arg_piErrStore, int arg_iIndex)
        {
            if (!isData())
                return arg_cDefault;
            byte nDest = 0;

            try
            {
                IntPtr pMemberName = Marshal.StringToHGlobalAnsi(arg_sName);
                arg_piErrStore = FoamArraySelectUChar(ref nDest, pMemberName, arg_iIndex, m_hData, NULLDataUnit);
                Marshal.FreeHGlobal(pMemberName);
            }
            catch (Exception oExc)
            {
                if (DisplayErrors)
                    CsFec.DisplayError(oExc);
            }

            if (arg_piErrStore == 0)
                return arg_cDefault;
            else
                return nDest;
        }



        /// <summary>
        /// Get a Short value, if there's no pre-defined value the default value is returned
        /// </summary>
        /// <param name="arg_sName">member variable name</param>
        /// <param name="arg_wDefault">value to use if all else fails</param>
        /// <param name="arg_piErrStore">compare with c++ FOAM_NOERROR</param>
        /// <returns>destination variable</returns>
        public Int16 getShort(String arg_sName, Int16 arg_wDefault, ref int arg_piErrStore)
        {
            return getShort(arg_sName, arg_wDefault, ref arg_piErrStore, 0);
        }

        /// <summary>
        /// Get a Short value, if there's no pre-defined value the default value is returned
        /// </summary>
        /// <param name="arg_sName">member variable name</param>
        /// <param name="arg_wDefault">value to use if all else fails</param>
        /// <param name="arg_piErrStore">compare with c++ FOAM_NOERROR</param>
        /// <param name="arg_iIndex">field index</param>
        /// <returns>destination variable</returns>
        public Int16 getShort(String arg_sName, Int16 arg_wDefault, ref int arg_piErrStore, int arg_iIndex)
        {
            if (!isData())
                return arg_wDefault;
            Int16 nDest = 0;

            try
            {
                IntPtr pMemberName = Marshal.StringToHGlobalAnsi(arg_sName);
                arg_piErrStore = FoamArraySelectShort(ref nDest, pMemberName, arg_iIndex, m_hData, NULLDataUnit);
                Marshal.FreeHGlobal(pMemberName);
            }
            catch (Exception oExc)
            {
                if (DisplayErrors)
                    CsFec.DisplayError(oExc);
            }

            if (arg_piErrStore == 0)
                return arg_wDefault;
            else
                return nDest;
        }



        /// <summary>
        /// Get a UShort value, if there's no pre-defined value the default value is returned
        /// </summary>
        /// <param name="arg_sName">member variable name</param>
        /// <param name="arg_wDefault">value to use if all else fails</param>
        /// <param name="arg_piErrStore">compare with c++ FOAM_NOERROR</param>
        /// <returns>destination variable</returns>
        public UInt16 getUShort(String arg_sName, UInt16 arg_wDefault, ref int arg_piErrStore)
        {
            return getUShort(arg_sName, arg_wDefault, ref arg_piErrStore, 0);
        }

        /// <summary>
        /// Get a UShort value, if there's no pre-defined value the default value is returned
        /// </summary>
        /// <param name="arg_sName">member variable name</param>
        /// <param name="arg_wDefault">value to use if all else fails</param>
        /// <param name="arg_piErrStore">compare with c++ FOAM_NOERROR</param>
        /// <param name="arg_iIndex">field index</param>
        /// <returns>destination variable</returns>
        public UInt16 getUShort(String arg_sName, UInt16 arg_wDefault, ref int arg_piErrStore, int arg_iIndex)
        {
            if (!isData())
                return arg_wDefault;
            UInt16 nDest = 0;

            try
            {
                IntPtr pMemberName = Marshal.StringToHGlobalAnsi(arg_sName);
                arg_piErrStore = FoamArraySelectUShort(ref nDest, pMemberName, arg_iIndex, m_hData, NULLDataUnit);
                Marshal.FreeHGlobal(pMemberName);
            }
            catch (Exception oExc)
            {
                if (DisplayErrors)
                    CsFec.DisplayError(oExc);
            }

            if (arg_piErrStore == 0)
                return arg_wDefault;
            else
                return nDest;
        }



        /// <summary>
        /// Get a Long value, if there's no pre-defined value the default value is returned
        /// </summary>
        /// <param name="arg_sName">member variable name</param>
        /// <param name="arg_lDefault">value to use if all else fails</param>
        /// <param name="arg_piErrStore">compare with c++ FOAM_NOERROR</param>
        /// <returns>destination variable</returns>
        public Int32 getLong(String arg_sName, Int32 arg_lDefault, ref int arg_piErrStore)
        {
            return getLong(arg_sName, arg_lDefault, ref arg_piErrStore, 0);
        }

        /// <summary>
        /// Get a Long value, if there's no pre-defined value the default value is returned
        /// </summary>
        /// <param name="arg_sName">member variable name</param>
        /// <param name="arg_lDefault">value to use if all else fails</param>
        /// <param name="arg_piErrStore">compare with c++ FOAM_NOERROR</param>
        /// <param name="arg_iIndex">field index</param>
        /// <returns>destination variable</returns>
        public Int32 getLong(String arg_sName, Int32 arg_lDefault, ref int arg_piErrStore, int arg_iIndex)
        {
            if (!isData())
                return arg_lDefault;
            Int32 nDest = 0;

            try
            {
                IntPtr pMemberName = Marshal.StringToHGlobalAnsi(arg_sName);
                arg_piErrStore = FoamArraySelectLong(ref nDest, pMemberName, arg_iIndex, m_hData, NULLDataUnit);
                Marshal.FreeHGlobal(pMemberName);
            }
            catch (Exception oExc)
            {
                if (DisplayErrors)
                    CsFec.DisplayError(oExc);
            }

            if (arg_piErrStore == 0)
                return arg_lDefault;
            else
                return nDest;
        }



        /// <summary>
        /// Get a ULong value, if there's no pre-defined value the default value is returned
        /// </summary>
        /// <param name="arg_sName">member variable name</param>
        /// <param name="arg_lDefault">value to use if all else fails</param>
        /// <param name="arg_piErrStore">compare with c++ FOAM_NOERROR</param>
        /// <returns>destination variable</returns>
        public UInt32 getULong(String arg_sName, UInt32 arg_lDefault, ref int arg_piErrStore)
        {
            return getULong(arg_sName, arg_lDefault, ref arg_piErrStore, 0);
        }

        /// <summary>
        /// Get a ULong value, if there's no pre-defined value the default value is returned
        /// </summary>
        /// <param name="arg_sName">member variable name</param>
        /// <param name="arg_lDefault">value to use if all else fails</param>
        /// <param name="arg_piErrStore">compare with c++ FOAM_NOERROR</param>
        /// <param name="arg_iIndex">field index</param>
        /// <returns>destination variable</returns>
        public UInt32 getULong(String arg_sName, UInt32 arg_lDefault, ref int arg_piErrStore, int arg_iIndex)
        {
            if (!isData())
                return arg_lDefault;
            UInt32 nDest = 0;

            try
            {
                IntPtr pMemberName = Marshal.StringToHGlobalAnsi(arg_sName);
                arg_piErrStore = FoamArraySelectULong(ref nDest, pMemberName, arg_iIndex, m_hData, NULLDataUnit);
                Marshal.FreeHGlobal(pMemberName);
            }
            catch (Exception oExc)
            {
                if (DisplayErrors)
                    CsFec.DisplayError(oExc);
            }

            if (arg_piErrStore == 0)
                return arg_lDefault;
            else
                return nDest;
        }



        /// <summary>
        /// Get a LongLong value, if there's no pre-defined value the default value is returned
        /// </summary>
        /// <param name="arg_sName">member variable name</param>
        /// <param name="arg_llDefault">value to use if all else fails</param>
        /// <param name="arg_piErrStore">compare with c++ FOAM_NOERROR</param>
        /// <returns>destination variable</returns>
        public Int64 getLongLong(String arg_sName, Int64 arg_llDefault, ref int arg_piErrStore)
        {
            return getLongLong(arg_sName, arg_llDefault, ref arg_piErrStore, 0);
        }

        /// <summary>
        /// Get a LongLong value, if there's no pre-defined value the default value is returned
        /// </summary>
        /// <param name="arg_sName">member variable name</param>
        /// <param name="arg_llDefault">value to use if all else fails</param>
        /// <param name="arg_piErrStore">compare with c++ FOAM_NOERROR</param>
        /// <param name="arg_iIndex">field index</param>
        /// <returns>destination variable</returns>
        public Int64 getLongLong(String arg_sName, Int64 arg_llDefault, ref int arg_piErrStore, int arg_iIndex)
        {
            if (!isData())
                return arg_llDefault;
            Int64 nDest = 0;

            try
            {
                IntPtr pMemberName = Marshal.StringToHGlobalAnsi(arg_sName);
                arg_piErrStore = FoamArraySelectLongLong(ref nDest, pMemberName, arg_iIndex, m_hData, NULLDataUnit);
                Marshal.FreeHGlobal(pMemberName);
            }
            catch (Exception oExc)
            {
                if (DisplayErrors)
                    CsFec.DisplayError(oExc);
            }

            if (arg_piErrStore == 0)
                return arg_llDefault;
            else
                return nDest;
        }



        /// <summary>
        /// Get a ULongLong value, if there's no pre-defined value the default value is returned
        /// </summary>
        /// <param name="arg_sName">member variable name</param>
        /// <param name="arg_llDefault">value to use if all else fails</param>
        /// <param name="arg_piErrStore">compare with c++ FOAM_NOERROR</param>
        /// <returns>destination variable</returns>
        public UInt64 getULongLong(String arg_sName, UInt64 arg_llDefault, ref int arg_piErrStore)
        {
            return getULongLong(arg_sName, arg_llDefault, ref arg_piErrStore, 0);
        }

        /// <summary>
        /// Get a ULongLong value, if there's no pre-defined value the default value is returned
        /// </summary>
        /// <param name="arg_sName">member variable name</param>
        /// <param name="arg_llDefault">value to use if all else fails</param>
        /// <param name="arg_piErrStore">compare with c++ FOAM_NOERROR</param>
        /// <param name="arg_iIndex">field index</param>
        /// <returns>destination variable</returns>
        public UInt64 getULongLong(String arg_sName, UInt64 arg_llDefault, ref int arg_piErrStore, int arg_iIndex)
        {
            if (!isData())
                return arg_llDefault;
            UInt64 nDest = 0;

            try
            {
                IntPtr pMemberName = Marshal.StringToHGlobalAnsi(arg_sName);
                arg_piErrStore = FoamArraySelectULongLong(ref nDest, pMemberName, arg_iIndex, m_hData, NULLDataUnit);
                Marshal.FreeHGlobal(pMemberName);
            }
            catch (Exception oExc)
            {
                if (DisplayErrors)
                    CsFec.DisplayError(oExc);
            }

            if (arg_piErrStore == 0)
                return arg_llDefault;
            else
                return nDest;
        }



        /// <summary>
        /// Get a Float value, if there's no pre-defined value the default value is returned
        /// </summary>
        /// <param name="arg_sName">member variable name</param>
        /// <param name="arg_fDefault">value to use if all else fails</param>
        /// <param name="arg_piErrStore">compare with c++ FOAM_NOERROR</param>
        /// <returns>destination variable</returns>
        public float getFloat(String arg_sName, float arg_fDefault, ref int arg_piErrStore)
        {
            return getFloat(arg_sName, arg_fDefault, ref arg_piErrStore, 0);
        }

        /// <summary>
        /// Get a Float value, if there's no pre-defined value the default value is returned
        /// </summary>
        /// <param name="arg_sName">member variable name</param>
        /// <param name="arg_fDefault">value to use if all else fails</param>
        /// <param name="arg_piErrStore">compare with c++ FOAM_NOERROR</param>
        /// <param name="arg_iIndex">field index</param>
        /// <returns>destination variable</returns>
        public float getFloat(String arg_sName, float arg_fDefault, ref int arg_piErrStore, int arg_iIndex)
        {
            if (!isData())
                return arg_fDefault;
            float fDest = 0;

            try
            {
                IntPtr pMemberName = Marshal.StringToHGlobalAnsi(arg_sName);
                arg_piErrStore = FoamArraySelectFloat(ref fDest, pMemberName, arg_iIndex, m_hData, NULLDataUnit);
                Marshal.FreeHGlobal(pMemberName);
            }
            catch (Exception oExc)
            {
                if (DisplayErrors)
                    CsFec.DisplayError(oExc);
            }

            if (arg_piErrStore == 0)
                return arg_fDefault;
            else
                return fDest;
        }



        /// <summary>
        /// Get a Double value, if there's no pre-defined value the default value is returned
        /// </summary>
        /// <param name="arg_sName">member variable name</param>
        /// <param name="arg_dDefault">value to use if all else fails</param>
        /// <param name="arg_piErrStore">compare with c++ FOAM_NOERROR</param>
        /// <returns>destination variable</returns>
        public double getDouble(String arg_sName, double arg_dDefault, ref int arg_piErrStore)
        {
            return getDouble(arg_sName, arg_dDefault, ref arg_piErrStore, 0);
        }

        /// <summary>
        /// Get a Double value, if there's no pre-defined value the default value is returned
        /// </summary>
        /// <param name="arg_sName">member variable name</param>
        /// <param name="arg_dDefault">value to use if all else fails</param>
        /// <param name="arg_piErrStore">compare with c++ FOAM_NOERROR</param>
        /// <param name="arg_iIndex">field index</param>
        /// <returns>destination variable</returns>
        public double getDouble(String arg_sName, double arg_dDefault, ref int arg_piErrStore, int arg_iIndex)
        {
            if (!isData())
                return arg_dDefault;
            double dDest = 0;

            try
            {
                IntPtr pMemberName = Marshal.StringToHGlobalAnsi(arg_sName);
                arg_piErrStore = FoamArraySelectDouble(ref dDest, pMemberName, arg_iIndex, m_hData, NULLDataUnit);
                Marshal.FreeHGlobal(pMemberName);
            }
            catch (Exception oExc)
            {
                if (DisplayErrors)
                    CsFec.DisplayError(oExc);
            }

            if (arg_piErrStore == 0)
                return arg_dDefault;
            else
                return dDest;
        }



        /// <summary>
        /// Get a String value, if there's no pre-defined value the default value is returned
        /// </summary>
        /// <param name="arg_sName">member variable name</param>
        /// <param name="arg_sDefault">value to use if all else fails</param>
        /// <param name="arg_piErrStore">compare with c++ FOAM_NOERROR</param>
        /// <returns>destination variable</returns>
        public String getString(String arg_sName, String arg_sDefault, ref int arg_piErrStore)
        {
            return getString(arg_sName, arg_sDefault, ref arg_piErrStore, 0);
        }

        /// <summary>
        /// Get a String value, if there's no pre-defined value the default value is returned
        /// </summary>
        /// <param name="arg_sName">member variable name</param>
        /// <param name="arg_sDefault">value to use if all else fails</param>
        /// <param name="arg_piErrStore">compare with c++ FOAM_NOERROR</param>
        /// <param name="arg_iIndex">field index</param>
        /// <returns>destination variable</returns>
        public String getString(String arg_sName, String arg_sDefault, ref int arg_piErrStore, int arg_iIndex)
        {
            if (!isData())
                return arg_sDefault;
            IntPtr pDest = IntPtr.Zero;
            IntPtr pMemberName;

            try
            {
                pMemberName = Marshal.StringToHGlobalAnsi(arg_sName);
                arg_piErrStore = FoamArraySelectString(ref pDest, pMemberName, arg_iIndex, m_hData, NULLDataUnit);
                Marshal.FreeHGlobal(pMemberName);
            }
            catch (Exception oExc)
            {
                if (DisplayErrors)
                    CsFec.DisplayError(oExc);
            }

            if (arg_piErrStore == 0)
                return arg_sDefault;
            else
            {
                // A zero pointer gives a null string, so a read that succeeded can still return
                // null.
                return Marshal.PtrToStringAnsi(pDest);
            }
        }



        /// <summary>
        /// Get a String array that is stored under one member name, if there's no pre-defined value, the defult value is returned
        /// </summary>
        /// <param name="arg_sName">member name to look after</param>
        /// <param name="arg_sDefault">the default if all else fails</param>
        /// <param name="arg_piErrStore">compare with c++ FOAM_NOERROR</param>
        /// <returns>String array read from the c++ foam::DataUnit</returns>
        public String[] getStringArray(String arg_sName, String[] arg_sDefault, ref int arg_piErrStore)
        {
            if (!isData())
                return arg_sDefault;
            String[] sDest = null;

            try
            {
                int iCounter = 0;
                ArrayList olDest = new ArrayList();
                IntPtr pcDest = IntPtr.Zero;
                IntPtr pMemberName = Marshal.StringToHGlobalAnsi(arg_sName);

                // Reads indexes 0, 1, 2 and so on until the first failing select, so a gap ends
                // the read early. Example: values at 0, 1 and 3 give two strings. When the loop
                // ends, arg_piErrStore always holds the 0 from the failing call, even if strings
                // were read. Callers must judge success by the result, not by the error store.
                while ((arg_piErrStore = FoamArraySelectString(ref pcDest, pMemberName, iCounter, m_hData, NULLDataUnit)) != 0)
                {
                    olDest.Add(Marshal.PtrToStringAnsi(pcDest));
                    ++iCounter;
                    // The output pointer is cleared before each select, so a failing call cannot
                    // leave the previous string's pointer in place.
                    pcDest = IntPtr.Zero;
                }
                Marshal.FreeHGlobal(pMemberName);

                // If not even index 0 could be read, the caller's default is returned instead of
                // an empty array.
                if (iCounter > 0)
                {
                    sDest = (String[])olDest.ToArray(typeof(String));
                }
                else
                    return arg_sDefault;
            }
            catch (Exception oExc)
            {
                if (DisplayErrors)
                    CsFec.DisplayError(oExc);
            }

            return sDest;
        }



        /// <summary>
        /// Get a String array that is stored via the c++ packarray function under one common c++ CFoamDataUnit object, if there's no pre-defined value, the defult value is returned
        /// </summary>
        /// <param name="arg_sName">member name to look after</param>
        /// <param name="arg_sDefault">the default if all else fails</param>
        /// <param name="arg_piErrStore">compare with c++ FOAM_NOERROR</param>
        /// <returns>String array read from the c++ foam::DataUnit</returns>
        public String[] getStringArray2(String arg_sName, String[] arg_sDefault, ref int arg_piErrStore)
        {
            if (!isData())
                return arg_sDefault;
            String[] sDest = null;

            try
            {
                // The array size is the count reported after FoamPackArray. Indexes 0 to count-1
                // are then read, and any single failure returns the whole default.
                sDest = new string[getMemberCount(arg_sName)];
                for (int i = 0; i < sDest.Length; ++i)
                {
                    IntPtr pcDest = IntPtr.Zero;
                    IntPtr pMemberName = Marshal.StringToHGlobalAnsi(arg_sName);
                    arg_piErrStore = FoamArraySelectString(ref pcDest, pMemberName, i, m_hData, NULLDataUnit);
                    Marshal.FreeHGlobal(pMemberName);
                    if (arg_piErrStore == 0)
                        return arg_sDefault;
                    else
                    {
                        sDest[i] = Marshal.PtrToStringAnsi(pcDest);
                    }
                }
            }
            catch (Exception oExc)
            {
                if (DisplayErrors)
                    CsFec.DisplayError(oExc);
            }

            // A count of zero also gives the default rather than an empty array.
            if (sDest.Length == 0)
                return arg_sDefault;
            return sDest;
        }



        /// <summary>
        /// Get a String value, if there's no pre-defined value the default value is returned - hashed version
        /// </summary>
        /// <param name="arg_sName">member variable name</param>
        /// <param name="arg_sDefault">value to use if all else fails</param>
        /// <param name="arg_piErrStore">compare with c++ FOAM_NOERROR</param>
        /// <returns>destination variable</returns>
        public String getStringCrypt(String arg_sName, String arg_sDefault, ref int arg_piErrStore)
        {
            return getStringCrypt(arg_sName, arg_sDefault, ref arg_piErrStore, 0);
        }

        /// <summary>
        /// Get a String value, if there's no pre-defined value the default value is returned - hashed version
        /// </summary>
        /// <param name="arg_sName">member variable name</param>
        /// <param name="arg_sDefault">value to use if all else fails</param>
        /// <param name="arg_piErrStore">compare with c++ FOAM_NOERROR</param>
        /// <param name="arg_iIndex">field index</param>
        /// <returns>destination variable</returns>
        public String getStringCrypt(String arg_sName, String arg_sDefault, ref int arg_piErrStore, int arg_iIndex)
        {
            if (!isData())
                return arg_sDefault;
            IntPtr pDest = IntPtr.Zero;
            IntPtr pMemberName;

            try
            {
                pMemberName = Marshal.StringToHGlobalAnsi(arg_sName);
                arg_piErrStore = FoamArraySelectStringCrypt(ref pDest, pMemberName, arg_iIndex, m_hData, NULLDataUnit);
                Marshal.FreeHGlobal(pMemberName);
            }
            catch (Exception oExc)
            {
                if (DisplayErrors)
                    CsFec.DisplayError(oExc);
            }

            if (arg_piErrStore == 0)
                return arg_sDefault;
            else
            {
                // The text comes back through the same ANSI pointer path as getString. A zero
                // pointer yields null.
                return Marshal.PtrToStringAnsi(pDest);
            }
        }



        /// <summary>
        /// Get a String array that is hashed and stored under one member name, if there's no pre-defined value, the defult value is returned
        /// </summary>
        /// <param name="arg_sName">member name to look after</param>
        /// <param name="arg_sDefault">the default if all else fails</param>
        /// <param name="arg_piErrStore">compare with c++ FOAM_NOERROR</param>
        /// <returns>String array read from the c++ foam::DataUnit - hashed (i.e. unreadble without client / server link)</returns>
        public String[] getStringCryptArray(String arg_sName, String[] arg_sDefault, ref int arg_piErrStore)
        {
            if (!isData())
                return arg_sDefault;
            String[] sDest = null;

            try
            {
                int iCounter = 0;
                ArrayList olDest = new ArrayList();

                // Each index is read twice, once to test and once to store. Reading stops at the
                // first index that yields null, whether because of a gap or a failed select, and
                // arg_piErrStore ends up holding the last call's result.
                while (getStringCrypt(arg_sName, null, ref arg_piErrStore, iCounter) != null)
                {
                    olDest.Add(getStringCrypt(arg_sName, null, ref arg_piErrStore, iCounter));
                    ++iCounter;
                }

                sDest = (String[])olDest.ToArray(typeof(String));
            }
            catch (Exception oExc)
            {
                if (DisplayErrors)
                    CsFec.DisplayError(oExc);
            }

            // If nothing was read, the default is returned rather than an empty array.
            if ((sDest == null) || (sDest.Length == 0))
                return arg_sDefault;
            return sDest;
        }



        /// <summary>
        /// Get a hashed String array that is stored via the c++ packarray function under one common c++ CFoamDataUnit object, if there's no pre-defined value, the defult value is returned
        /// </summary>
        /// <param name="arg_sName">member name to look after</param>
        /// <param name="arg_sDefault">the default if all else fails</param>
        /// <param name="arg_piErrStore">compare with c++ FOAM_NOERROR</param>
        /// <returns>String array read from the c++ foam::DataUnit - hashed (i.e. unreadble without client / server link)</returns>
        public String[] getStringCryptArray2(String arg_sName, String[] arg_sDefault, ref int arg_piErrStore)
        {
            if (!isData())
                return arg_sDefault;
            String[] sDest = null;

            try
            {
                // Indexes 0 to count-1 are read after FoamPackArray. A failed index leaves null in
                // its slot instead of stopping the loop.
                sDest = new string[getMemberCount(arg_sName)];
                for (int i = 0; i < sDest.Length; ++i)
                {
                    sDest[i] = getStringCrypt(arg_sName, null, ref arg_piErrStore, i);
                }
            }
            catch (Exception oExc)
            {
                if (DisplayErrors)
                    CsFec.DisplayError(oExc);
            }

            // Only the error code of the last read decides. With a count of zero the loop never
            // runs, so the result depends on the value the caller passed in arg_piErrStore.
            if (arg_piErrStore == 0)
                return arg_sDefault;
            return sDest;
        }



        /// <summary>
        /// Get a File via the File Provider into a local file, a possibly new local file is created
        /// </summary>
        /// <param name="arg_sName">File provider alias name</param>
        /// <param name="arg_sFileName">Local file name to be written to</param>
        /// <param name="arg_piErrStore">compare with c++ FOAM_NOERROR</param>
        /// <returns>trues or false</returns>
        public Boolean getFile(String arg_sName, String arg_sFileName, ref int arg_piErrStore)
        {
            return getFile(arg_sName, arg_sFileName, ref arg_piErrStore, 0);
        }

        /// <summary>
        /// Get a File via the File Provider into a local file, a possibly new local file is created
        /// </summary>
        /// <param name="arg_sName">File provider alias name</param>
        /// <param name="arg_sFileName">Local file name to be written to</param>
        /// <param name="arg_piErrStore">compare with c++ FOAM_NOERROR</param>
        /// <param name="arg_iIndex">field index</param>
        /// <returns>trues or false</returns>
        public Boolean getFile(String arg_sName, String arg_sFileName, ref int arg_piErrStore, int arg_iIndex)
        {
            IntPtr pFileName, pMemberName;
            Boolean bValue = false;
            if (isData())
            {
                pFileName = Marshal.StringToHGlobalAnsi(arg_sFileName);
                pMemberName = Marshal.StringToHGlobalAnsi(arg_sName);
                // A nonzero return counts as success. arg_piErrStore is never written by this
                // method, and without data it returns false.
                bValue = (FoamArraySelectFileByName(pFileName, pMemberName, arg_iIndex, m_hData, NULLDataUnit) != 0);
                Marshal.FreeHGlobal(pFileName);
                Marshal.FreeHGlobal(pMemberName);
            }
            return bValue;
        }



        /// <summary>
        /// Get the first element name from within the c++ foam::DataUnit with the first returned parameter - the var type is the function return
        /// </summary>
        /// <param name="arg_sMemberName">Contains the member name after the call</param>
        /// <param name="arg_pEnum">special parameter, enables multiple calls</param>
        /// <returns>foam::DataUnit variable type</returns>
        public FOAM_DATA_TYPE getFirstElement(ref String arg_sMemberName, ref IntPtr arg_pEnum)
        {
            if (isData())
            {
                try
                {
                    // The cursor must start at NULLEnumHandle and be passed unchanged to
                    // getNextElement. A zero name pointer gives a null name.
                    IntPtr pMemberName = IntPtr.Zero;
                    FOAM_DATA_TYPE nType = FoamGetFirstElement(m_hData, ref pMemberName, ref arg_pEnum);
                    arg_sMemberName = Marshal.PtrToStringAnsi(pMemberName);
                    return nType;
                }
                catch (Exception oExc)
                {
                    if (DisplayErrors)
                        CsFec.DisplayError(oExc);
                }
            }
            return FOAM_DATA_TYPE.FoamTypeInvalid;
        }



        /// <summary>
        /// Get the next element name from within the c++ foam::DataUnit with the first returned parameter - the var type is the function return
        /// </summary>
        /// <param name="arg_sMemberName">the next member name</param>
        /// <param name="arg_pNext">special parameter, enables multiple calls</param>
        /// <returns>foam::DataUnit variable type</returns>
        public FOAM_DATA_TYPE getNextElement(ref String arg_sMemberName, ref IntPtr arg_pNext)
        {
            if (isData())
            {
                try
                {
                    IntPtr pMemberName = IntPtr.Zero;
                    // Continues from the cursor that getFirstElement returned. The name is null
                    // when the native side hands back a zero pointer.
                    FOAM_DATA_TYPE nType = FoamGetNextElement(ref pMemberName, ref arg_pNext);
                    arg_sMemberName = Marshal.PtrToStringAnsi(pMemberName);
                    return nType;
                }
                catch (Exception oExc)
                {
                    if (DisplayErrors)
                        CsFec.DisplayError(oExc);
                }
            }
            return FOAM_DATA_TYPE.FoamTypeInvalid;
        }



        /// <summary>
        /// Determines the element's starting index
        /// </summary>
        /// <param name="arg_sMemberName">member name to look for</param>
        /// <param name="arg_pNext">special parameter, enables multiple calls</param>
        /// <returns>the lower field index</returns>
        public int getFirstIndex(String arg_sMemberName, ref IntPtr arg_pNext)
        {
            if (isData())
            {
                try
                {
                    IntPtr pMemberName = Marshal.StringToHGlobalAnsi(arg_sMemberName);
                    // The cursor set here has to be passed to getNextIndex. The method returns -1
                    // without data or after an exception.
                    int iFirstIndex = FoamGetFirstIndex(m_hData, pMemberName, ref arg_pNext);
                    Marshal.FreeHGlobal(pMemberName);
                    return iFirstIndex;
                }
                catch (Exception oExc)
                {
                    if (DisplayErrors)
                        CsFec.DisplayError(oExc);
                }
            }
            return -1;
        }



        /// <summary>
        /// iterates to the next field index
        /// </summary>
        /// <param name="arg_sMemberName">member name to look for</param>
        /// <param name="arg_pNext">special parameter, enables multiple calls</param>
        /// <returns>next field index upon success, -1 upon failure</returns>
        public int getNextIndex(String arg_sMemberName, ref IntPtr arg_pNext)
        {
            if (isData())
            {
                try
                {
                    // The member name is not passed on, because the cursor from getFirstIndex
                    // alone selects the member.
                    return FoamGetNextIndex(ref arg_pNext);
                }
                catch (Exception oExc)
                {
                    if (DisplayErrors)
                        CsFec.DisplayError(oExc);
                }
            }
            return -1;
        }



        /// <summary>
        /// Get type from element
        /// </summary>
        /// <param name="arg_sMemberName">member name to look for</param>
        /// <returns>foam::DataUnit type of the member name</returns>
        public FOAM_DATA_TYPE getElementType(String arg_sMemberName)
        {
            if (isData())
            {
                try
                {
                    IntPtr pMemberName = Marshal.StringToHGlobalAnsi(arg_sMemberName);
                    FOAM_DATA_TYPE nType = FoamGetElementType(m_hData, pMemberName);
                    Marshal.FreeHGlobal(pMemberName);
                    return nType;
                }
                catch (Exception oExc)
                {
                    if (DisplayErrors)
                        CsFec.DisplayError(oExc);
                }
            }
            // FoamTypeInvalid also stands for "no data" and "exception caught".
            return FOAM_DATA_TYPE.FoamTypeInvalid;
        }



        /// <summary>
        /// Get a compatible member name from possibly incompatible sMemberName
        /// </summary>
        /// <param name="arg_sFuzzyMemberName">the fuzzy member name</param>
        /// <param name="arg_iFuzzyIndex">the fuzzy index</param>
        /// <param name="arg_riCorrectIndexStorage">the storage of the correct index</param>
        /// <returns>the string containing the correct member name</returns>
        internal static String getCorrectMemberName(String arg_sFuzzyMemberName, int arg_iFuzzyIndex, ref int arg_riCorrectIndexStorage)
        {
            // Precondition: the name must not be null, because Length is read first. An empty name
            // returns null, which callers treat as "no such member".
            if (arg_sFuzzyMemberName.Length > 0)
            {
                int iArrayStart;
                String sCorrectMemberName = arg_sFuzzyMemberName;
                // Only a name ending in ']' is split. "val" passes through unchanged with the
                // index as given.
                if (arg_sFuzzyMemberName.LastIndexOf(']') == arg_sFuzzyMemberName.Length - 1)
                {
                    if (arg_sFuzzyMemberName.LastIndexOf('[') >= 0)
                    {
                        // '[' at position 0 leaves no name before the brackets, so null is
                        // returned, the same as for ']' with no '['.
                        if ((iArrayStart = arg_sFuzzyMemberName.LastIndexOf('[')) > 0)
                        {
                            // The part before the last '[' gets a NUL appended. Native code
                            // reading the ANSI copy stops at that NUL. Example: "val[3]" becomes
                            // "val" plus NUL, with the index passed in left as it is.
                            sCorrectMemberName = arg_sFuzzyMemberName.Substring(0, iArrayStart) + '\0';
                            // With index -1, the stored index is the number in the brackets.
                            // For "val[3]" that is 3.
                            if (arg_iFuzzyIndex == -1)
                                Int32.TryParse(arg_sFuzzyMemberName.Substring(iArrayStart + 1, arg_sFuzzyMemberName.Length - iArrayStart - 2), out arg_iFuzzyIndex);
                        }
                        else
                            return null;
                    }
                    else
                        return null;
                }
                // Every non-null result writes the index back, even when the name had no brackets.
                arg_riCorrectIndexStorage = arg_iFuzzyIndex;
                return sCorrectMemberName;
            }
            return null;
        }


        #endregion getXXXX() functions


        #region nativeio

        /// <summary>
        /// writes a complete CsFoamDataUnit object into a file
        /// </summary>
        /// <param name="arg_sFileName">file name to write to</param>
        /// <returns>true or false upon success / failure</returns>
        public bool writeData(String arg_sFileName)
        {
            bool bValue = false;
            // The old file is only deleted when this wrapper holds data and a non-empty name was
            // given. In every other case the connection below is still opened on "file/" plus the
            // name.
            if (isData())
                if ((arg_sFileName != null) && (arg_sFileName.Length > 0))
                    if (System.IO.File.Exists(arg_sFileName))
                        System.IO.File.Delete(arg_sFileName);

            // The file is written through the connection layer, using a "file/" prefix in front of
            // the path. Example: "cfg.foam" becomes "file/cfg.foam".
            CsFoamConnection tmpFoamCon = new CsFoamConnection("file/" + arg_sFileName);
            if (tmpFoamCon.isOk())
            {
                // The temporary wrapper shares this unit's handle without AutoDelete, so nothing
                // frees the handle when the temporary is collected. This object keeps ownership.
                CsFoamDataUnit tmpFoamData = new CsFoamDataUnit(m_hData);
                bValue = tmpFoamCon.sendData(ref tmpFoamData);
                tmpFoamCon.disconnectFromServer();
            }
            return bValue;
        }


        /// <summary>
        /// creates a data unit from its XML (text / configuration) version , does the opposite of CsFoamDataUnit::DumpBuf()
        /// </summary>
        /// <param name="arg_sBuffer">string buffer that contains the XML fragment</param>
        /// <returns>handle to a c++ FoamDataUnit object</returns>
        public static IntPtr createDataUnitFromBuffer(String arg_sBuffer)
        {
            // A null or empty buffer returns the zero handle without calling native code.
            if (String.IsNullOrEmpty(arg_sBuffer)) return NULLDataUnit;

            try
            {
                // The ANSI copy of the text lives only for the duration of the read call.
                IntPtr hBuffer = Marshal.StringToHGlobalAnsi(arg_sBuffer);
                IntPtr hData = FoamReadBuffer(hBuffer);
                Marshal.FreeHGlobal(hBuffer);
                return hData;
            }
            catch
            {
                return NULLDataUnit;
            }
        }

        #endregion nativeio


        /// <summary>
        /// Get the number of child elements for a specific member name
        /// </summary>
        /// <param name="arg_sMemberName">member name - i.e. target variable name of the data unit</param>
        /// <returns>number of elements stored under that member name</returns>
        public int getMemberCount(String arg_sMemberName)
        {
            if (isData())
            {
                try
                {
                    IntPtr pMemberName = Marshal.StringToHGlobalAnsi(arg_sMemberName);
                    // The count goes through FoamPackArray. It is 0 without data or after an
                    // exception.
                    int iMemberCount = FoamPackArray(m_hData, pMemberName);
                    Marshal.FreeHGlobal(pMemberName);
                    return iMemberCount;
                }
                catch (Exception oExc)
                {
                    if (DisplayErrors)
                        CsFec.DisplayError(oExc);
                }
            }
            return 0;
        }


        /// <summary>
        /// Creates a new empty c++ CFoamDataUnit object on the heap
        /// </summary>
        /// <returns>true upon success</returns>
        public bool createDataUnit()
        {
            // Any object this wrapper owned is freed before the new one is created, so calling
            // this twice does not leak the first object.
            resetObject();
            try
            {
                m_hData = FoamCreateDataUnit();
            }
            catch (Exception oExc)
            {
                if (DisplayErrors)
                    CsFec.DisplayError(oExc);
            }

            if (isData())
            {
                // A freshly created object is always owned by this wrapper, whatever AutoDelete
                // was before.
                m_bAutodelete = true;
                return true;
            }
            else
                return false;
        }


        /// <summary>
        /// Resets the member c++ object - i.e. frees it if autodelete is set
        /// </summary>
        public void resetObject()
        {
            // Non-owned handles are only forgotten, never freed.
            if (isData())
            {
                if (m_bAutodelete)
                {
                    try
                    {
                        FoamFreeDataUnit(m_hData);
                    }
                    catch (Exception oExc)
                    {
                        if (DisplayErrors)
                            CsFec.DisplayError(oExc);
                    }
                }
                // The handle is cleared in both cases, so the wrapper is empty afterwards.
                unsetDataUnit();
            }
        }


        /// <summary>
        /// Sets the c++ object that comes along with a c++ IntPx pointer
        /// Makes <b>this</b> wrapper the default owner of that c++ object
        /// </summary>
        /// <param name="arg_oDataUnit">c++ object from cwrapper</param>
        public void setDataUnit(IntPtr arg_oDataUnit)
        {
            // Rule for handing a handle to this wrapper: resetObject first frees the current
            // object, but only if AutoDelete is set, and then forgets it. AutoDelete itself is
            // left as it was. So if this wrapper owned its previous object, it now also owns
            // arg_oDataUnit and will free it on Dispose or on the next reset. Callers that pass in
            // a handle still held by someone else must set AutoDelete to false right after this
            // call, as getSubUnit does, or before it, as insertElementAsSubUnit does.
            resetObject();
            m_hData = arg_oDataUnit;
        }


        /// <summary>
        /// Detaches the c++ object from this - i.e. makes m_hData point to IntPtr.Zero
        /// </summary>
        public void unsetDataUnit()
        {
            // Only the handle is dropped. Nothing is freed and AutoDelete is left as it was.
            m_hData = IntPtr.Zero;
        }

        #region removeXXXX() functions

        /// <summary>
        /// removes the element >arg_sName< from <b>within this</b> c++ object
        /// </summary>
        /// <param name="arg_sName">name of the element to be removed (in the c++ object)</param>
        /// <returns>true upon success</returns>
        public bool removeElement(String arg_sName)
        {
            return removeElement(arg_sName, 0);
        }

        /// <summary>
        /// removes the element >arg_sName< and its field index >arg_iIndex< from <b>within this</b> c++ object
        /// </summary>
        /// <param name="arg_sName">name of the element to be removed (in the c++ object)</param>
        /// <param name="arg_iIndex">field index of the element to be removed (in the c++ object)</param>
        /// <returns>true upon success</returns>
        public bool removeElement(String arg_sName, int arg_iIndex)
        {
            if (isData())
            {
                try
                {
                    IntPtr pMemberName = Marshal.StringToHGlobalAnsi(arg_sName);
                    // A nonzero native result counts as success.
                    bool bValue = (FoamRemove(pMemberName, arg_iIndex, m_hData) != 0);
                    Marshal.FreeHGlobal(pMemberName);
                    return bValue;
                }
                catch (Exception oExc)
                {
                    if (DisplayErrors)
                        CsFec.DisplayError(oExc);
                }
            }
            return false;
        }

        #endregion removeXXXX() functions


        #region createXXXX() functions


        /// <summary>
        /// creates a c++ FoamDataUnit as sub unit at the member name
        /// </summary>
        /// <param name="arg_sName">name of the element to be created (in the c++ object)</param>
        /// <returns>handle to that c++ object</returns>
        public IntPtr createSubUnit(String arg_sName)
        {
            return createSubUnit(arg_sName, 0);
        }

        /// <summary>
        /// creates a c++ FoamDataUnit as sub unit at the member name and field index
        /// </summary>
        /// <param name="arg_sName">name of the element to be created (in the c++ object)</param>
        /// <param name="arg_iIndex">field index of the element to be created (in the c++ object)</param>
        /// <returns>handle to that c++ object</returns>
        public IntPtr createSubUnit(String arg_sName, int arg_iIndex)
        {
            if (isData())
                try
                {
                    IntPtr pMemberName = Marshal.StringToHGlobalAnsi(arg_sName);
                    // The new sub unit lives inside this unit, and the raw handle is returned.
                    IntPtr hSubUnit = FoamCreateSubUnit(pMemberName, arg_iIndex, m_hData);
                    Marshal.FreeHGlobal(pMemberName);
                    return hSubUnit;
                }
                catch (Exception oExc)
                {
                    if (DisplayErrors)
                        CsFec.DisplayError(oExc);
                }
            return NULLDataUnit;
        }


        /// <summary>
        /// inserts a foam::DataUnit object <b>arg_roElement</b> as sub unit with member name <b>arg_sName</b> and sets the structure of the CsDataUnit object accordingly
        /// </summary>
        /// <param name="arg_roElement">source data</param>
        /// <param name="arg_sName">member name that gives access to the source data</param>
        /// <returns>true upon success</returns>
        public bool insertElementAsSubUnit(ref CsFoamDataUnit arg_roElement, String arg_sName)
        {
            return insertElementAsSubUnit(ref arg_roElement, arg_sName, 0);
        }


        /// <summary>
        /// inserts a foam::DataUnit object <b>arg_roElement</b> as sub unit with member name <b>arg_sName</b>
        /// and sets the structure of the CsDataUnit object accordingly
        /// </summary>
        /// <param name="arg_roElement">source data</param>
        /// <param name="arg_sName">member name that gives access to the source data</param>
        /// <param name="arg_iIndex">field index that gives access to the source data</param>
        /// <returns>true upon success</returns>
        public bool insertElementAsSubUnit(ref CsFoamDataUnit arg_roElement, String arg_sName, int arg_iIndex)
        {
            // Both wrappers must hold data, otherwise nothing changes and false is returned.
            if (isData() && (arg_roElement.isData()))
            {
                // AutoDelete is cleared before anything else. Without this, setDataUnit below
                // would free the element's original object when it swaps in the returned handle.
                // The flag stays cleared even when the insert fails or throws, so from here on the
                // element never frees the object it wrapped before.
                arg_roElement.m_bAutodelete = false;
                try
                {
                    IntPtr pMemberName = Marshal.StringToHGlobalAnsi(arg_sName);
                    IntPtr hData = FoamInsertAsSubUnit(pMemberName, arg_iIndex, m_hData, arg_roElement.getDataUnit());
                    Marshal.FreeHGlobal(pMemberName);
                    if (isData(hData))
                    {
                        // The element now wraps the handle returned by the insert call instead of
                        // the object it held before. AutoDelete is false at this point, so the
                        // element does not own it.
                        arg_roElement.setDataUnit(hData);
                        return true;
                    }
                }
                catch (Exception oExc)
                {
                    if (DisplayErrors)
                        CsFec.DisplayError(oExc);
                }
            }
            return false;
        }
        #endregion createXXXX() functions


        /// <summary>
        /// Make <b>this</b> CsDataUnit wrapper a c++ object that is an exact and deep copy of <b>arg_oSourceDataUnit</b>
        /// </summary>
        /// <param name="arg_oSource">source data</param>
        /// <returns>true upon success</returns>
        public bool dupDataUnit(CsFoamDataUnit arg_oSource)
        {
            // This wrapper's current object is freed first if owned, even when the copy that
            // follows fails.
            resetObject();
            if (arg_oSource.isData())
                try
                {
                    m_hData = FoamDupDataUnit(arg_oSource.getDataUnit());
                    if (isData())
                    {
                        // The deep copy is owned by this wrapper.
                        m_bAutodelete = true;
                        return true;
                    }
                }
                catch (Exception oExc)
                {
                    if (DisplayErrors)
                        CsFec.DisplayError(oExc);
                }

            return false;
        }

        #region setXXXX() functions


        /// <summary>
        /// Sets a bool value pair - i.e. the name is linked to the pre-defined value
        /// </summary>
        /// <param name="arg_sName">name to use for linkage</param>
        /// <param name="arg_bValue">value to use for linkage</param>
        /// <returns>
        /// true or false upon error
        /// </returns>
        public Boolean setBool(String arg_sName, Boolean arg_bValue)
        {
            return setBool(arg_sName, arg_bValue, 0);
        }

        /// <summary>
        /// Sets a bool value pair - i.e. the name is linked to the pre-defined value
        /// </summary>
        /// <param name="arg_sName">name to use for linkage</param>
        /// <param name="arg_bValue">value to use for linkage</param>
        /// <param name="arg_iIndex">field index</param>
        /// <returns>
        /// true or false upon error
        /// </returns>
        public Boolean setBool(String arg_sName, Boolean arg_bValue, int arg_iIndex)
        {
            if (isData())
                try
                {
                    IntPtr pMemberName = Marshal.StringToHGlobalAnsi(arg_sName);
                    // A nonzero native result counts as success. The same rule applies to every
                    // setter.
                    bool bValue = (0 != FoamSetBool(arg_bValue, pMemberName, arg_iIndex, m_hData));
                    Marshal.FreeHGlobal(pMemberName);
                    return bValue;
                }
                catch (Exception oExc)
                {
                    if (DisplayErrors)
                        CsFec.DisplayError(oExc);
                }
            return false;
        }



        /// <summary>
        /// Sets a char value pair - i.e. the name is linked to the pre-defined value
        /// </summary>
        /// <param name="arg_sName">name to use for linkage</param>
        /// <param name="arg_cValue">value to use for linkage</param>
        public Boolean setChar(String arg_sName, char arg_cValue)
        {
            return setChar(arg_sName, arg_cValue, 0);
        }

        /// <summary>
        /// Sets a char value pair - i.e. the name is linked to the pre-defined value
        /// </summary>
        /// <param name="arg_sName">name to use for linkage</param>
        /// <param name="arg_cValue">value to use for linkage</param>
        /// <param name="arg_iIndex">field index</param>
        /// <returns>
        /// true or false upon error
        /// </returns>
        public Boolean setChar(String arg_sName, char arg_cValue, int arg_iIndex)
        {
            if (isData())
                try
                {
                    IntPtr pMemberName = Marshal.StringToHGlobalAnsi(arg_sName);
                    bool bValue = (0 != FoamSetChar(arg_cValue, pMemberName, arg_iIndex, m_hData));
                    Marshal.FreeHGlobal(pMemberName);
                    return bValue;
                }
                catch (Exception oExc)
                {
                    if (DisplayErrors)
                        CsFec.DisplayError(oExc);
                }
            return false;
        }



        /// <summary>
        /// Sets a uchar value pair - i.e. the name is linked to the pre-defined value
        /// </summary>
        /// <param name="arg_sName">name to use for linkage</param>
        /// <param name="arg_cValue">value to use for linkage</param>
        public Boolean setUChar(String arg_sName, byte arg_cValue)
        {
            return setUChar(arg_sName, arg_cValue, 0);
        }

        /// <summary>
        /// Sets a uchar value pair - i.e. the name is linked to the pre-defined value
        /// </summary>
        /// <param name="arg_sName">name to use for linkage</param>
        /// <param name="arg_cValue">value to use for linkage</param>
        /// <param name="arg_iIndex">field index</param>
        /// <returns>
        /// true or false upon error
        /// </returns>
        public Boolean setUChar(String arg_sName, byte arg_cValue, int arg_iIndex)
        {
            if (isData())
                try
                {
                    IntPtr pMemberName = Marshal.StringToHGlobalAnsi(arg_sName);
                    bool bValue = (0 != FoamSetUChar(arg_cValue, pMemberName, arg_iIndex, m_hData));
                    Marshal.FreeHGlobal(pMemberName);
                    return bValue;
                }
                catch (Exception oExc)
                {
                    if (DisplayErrors)
                        CsFec.DisplayError(oExc);
                }
            return false;
        }



        /// <summary>
        /// Sets a short value pair - i.e. the name is linked to the pre-defined value
        /// </summary>
        /// <param name="arg_sName">name to use for linkage</param>
        /// <param name="arg_wValue">value to use for linkage</param>
        /// <returns>
        /// true or false upon error
        /// </returns>
        public Boolean setShort(String arg_sName, Int16 arg_wValue)
        {
            return setShort(arg_sName, arg_wValue, 0);
        }

        /// <summary>
        /// Sets a short value pair - i.e. the name is linked to the pre-defined value
        /// </summary>
        /// <param name="arg_sName">name to use for linkage</param>
        /// <param name="arg_wValue">value to use for linkage</param>
        /// <param name="arg_iIndex">field index</param>
        /// <returns>
        /// true or false upon error
        /// </returns>
        public Boolean setShort(String arg_sName, Int16 arg_wValue, int arg_iIndex)
        {
            if (isData())
                try
                {
                    IntPtr pMemberName = Marshal.StringToHGlobalAnsi(arg_sName);
                    bool bValue = (0 != FoamSetShort(arg_wValue, pMemberName, arg_iIndex, m_hData));
                    Marshal.FreeHGlobal(pMemberName);
                    return bValue;
                }
                catch (Exception oExc)
                {
                    if (DisplayErrors)
                        CsFec.DisplayError(oExc);
                }
            return false;
        }



        /// <summary>
        /// Sets a ushort value pair - i.e. the name is linked to the pre-defined value
        /// </summary>
        /// <param name="arg_sName">name to use for linkage</param>
        /// <param name="arg_wValue">value to use for linkage</param>
        public Boolean setUShort(String arg_sName, UInt16 arg_wValue)
        {
            return setUShort(arg_sName, arg_wValue, 0);
        }

        /// <summary>
        /// Sets a ushort value pair - i.e. the name is linked to the pre-defined value
        /// </summary>
        /// <param name="arg_sName">name to use for linkage</param>
        /// <param name="arg_wValue">value to use for linkage</param>
        /// <param name="arg_iIndex">field index</param>
        /// <returns>
        /// true or false upon error
        /// </returns>
        public Boolean setUShort(String arg_sName, UInt16 arg_wValue, int arg_iIndex)
        {
            if (isData())
                try
                {
                    IntPtr pMemberName = Marshal.StringToHGlobalAnsi(arg_sName);
                    bool bValue = (0 != FoamSetUShort(arg_wValue, pMemberName, arg_iIndex, m_hData));
                    Marshal.FreeHGlobal(pMemberName);
                    return bValue;
                }
                catch (Exception oExc)
                {
                    if (DisplayErrors)
                        CsFec.DisplayError(oExc);
                }
            return false;
        }



        /// <summary>
        /// Sets a long value pair - i.e. the name is linked to the pre-defined value
        /// </summary>
        /// <param name="arg_sName">name to use for linkage</param>
        /// <param name="arg_lValue">value to use for linkage</param>
        public Boolean setLong(String arg_sName, Int32 arg_lValue)
        {
            return setLong(arg_sName, arg_lValue, 0);
        }

        /// <summary>
        /// Sets a long value pair - i.e. the name is linked to the pre-defined value
        /// </summary>
        /// <param name="arg_sName">name to use for linkage</param>
        /// <param name="arg_lValue">value to use for linkage</param>
        /// <param name="arg_iIndex">field index</param>
        /// <returns>
        /// true or false upon error
        /// </returns>
        public Boolean setLong(String arg_sName, Int32 arg_lValue, int arg_iIndex)
        {
            if (isData())
                try
                {
                    IntPtr pMemberName = Marshal.StringToHGlobalAnsi(arg_sName);
                    bool bValue = (0 != FoamSetLong(arg_lValue, pMemberName, arg_iIndex, m_hData));
                    Marshal.FreeHGlobal(pMemberName);
                    return bValue;
                }
                catch (Exception oExc)
                {
                    if (DisplayErrors)
                        CsFec.DisplayError(oExc);
                }
            return false;
        }



        /// <summary>
        /// Sets a ulong value pair - i.e. the name is linked to the pre-defined value
        /// </summary>
        /// <param name="arg_sName">name to use for linkage</param>
        /// <param name="arg_lValue">value to use for linkage</param>
        public Boolean setULong(String arg_sName, UInt32 arg_lValue)
        {
            return setULong(arg_sName, arg_lValue, 0);
        }

        /// <summary>
        /// Sets a ulong value pair - i.e. the name is linked to the pre-defined value
        /// </summary>
        /// <param name="arg_sName">name to use for linkage</param>
        /// <param name="arg_lValue">value to use for linkage</param>
        /// <param name="arg_iIndex">field index</param>
        /// <returns>
        /// true or false upon error
        /// </returns>
        public Boolean setULong(String arg_sName, UInt32 arg_lValue, int arg_iIndex)
        {
            if (isData())
                try
                {
                    IntPtr pMemberName = Marshal.StringToHGlobalAnsi(arg_sName);
                    bool bValue = (0 != FoamSetULong(arg_lValue, pMemberName, arg_iIndex, m_hData));
                    Marshal.FreeHGlobal(pMemberName);
                    return bValue;
                }
                catch (Exception oExc)
                {
                    if (DisplayErrors)
                        CsFec.DisplayError(oExc);
                }
            return false;
        }



        /// <summary>
        /// Sets a longlong value pair - i.e. the name is linked to the pre-defined value
        /// </summary>
        /// <param name="arg_sName">name to use for linkage</param>
        /// <param name="arg_llValue">value to use for linkage</param>
        public Boolean setLongLong(String arg_sName, Int64 arg_llValue)
        {
            return setLongLong(arg_sName, arg_llValue, 0);
        }

        /// <summary>
        /// Sets a longlong value pair - i.e. the name is linked to the pre-defined value
        /// </summary>
        /// <param name="arg_sName">name to use for linkage</param>
        /// <param name="arg_llValue">value to use for linkage</param>
        /// <param name="arg_iIndex">field index</param>
        /// <returns>
        /// true or false upon error
        /// </returns>
        public Boolean setLongLong(String arg_sName, Int64 arg_llValue, int arg_iIndex)
        {
            if (isData())
                try
                {
                    IntPtr pMemberName = Marshal.StringToHGlobalAnsi(arg_sName);
                    bool bValue = (0 != FoamSetLongLong(arg_llValue, pMemberName, arg_iIndex, m_hData));
                    Marshal.FreeHGlobal(pMemberName);
                    return bValue;
                }
                catch (Exception oExc)
                {
                    if (DisplayErrors)
                        CsFec.DisplayError(oExc);
                }
            return false;
        }



        /// <summary>
        /// Sets a ulonglong value pair - i.e. the name is linked to the pre-defined value
        /// </summary>
        /// <param name="arg_sName">name to use for linkage</param>
        /// <param name="arg_llValue">value to use for linkage</param>
        public Boolean setULongLong(String arg_sName, UInt64 arg_llValue)
        {
            return setULongLong(arg_sName, arg_llValue, 0);
        }

        /// <summary>
        /// Sets a ulonglong value pair - i.e. the name is linked to the pre-defined value
        /// </summary>
        /// <param name="arg_sName">name to use for linkage</param>
        /// <param name="arg_llValue">value to use for linkage</param>
        /// <param name="arg_iIndex">field index</param>
        /// <returns>
        /// true or false upon error
        /// </returns>
        public Boolean setULongLong(String arg_sName, UInt64 arg_llValue, int arg_iIndex)
        {
            if (isData())
                try
                {
                    IntPtr pMemberName = Marshal.StringToHGlobalAnsi(arg_sName);
                    bool bValue = (0 != FoamSetULongLong(arg_llValue, pMemberName, arg_iIndex, m_hData));
                    Marshal.FreeHGlobal(pMemberName);
                    return bValue;
                }
                catch (Exception oExc)
                {
                    if (DisplayErrors)
                        CsFec.DisplayError(oExc);
                }
            return false;
        }



        /// <summary>
        /// Sets a float value pair - i.e. the name is linked to the pre-defined value
        /// </summary>
        /// <param name="arg_sName">name to use for linkage</param>
        /// <param name="arg_fValue">value to use for linkage</param>
        public Boolean setFloat(String arg_sName, float arg_fValue)
        {
            return setFloat(arg_sName, arg_fValue, 0);
        }

        /// <summary>
        /// Sets a float value pair - i.e. the name is linked to the pre-defined value
        /// </summary>
        /// <param name="arg_sName">name to use for linkage</param>
        /// <param name="arg_fValue">value to use for linkage</param>
        /// <param name="arg_iIndex">field index</param>
        /// <returns>
        /// true or false upon error
        /// </returns>
        public Boolean setFloat(String arg_sName, float arg_fValue, int arg_iIndex)
        {
            if (isData())
                try
                {
                    IntPtr pMemberName = Marshal.StringToHGlobalAnsi(arg_sName);
                    bool bValue = (0 != FoamSetFloat(arg_fValue, pMemberName, arg_iIndex, m_hData));
                    Marshal.FreeHGlobal(pMemberName);
                    return bValue;
                }
                catch (Exception oExc)
                {
                    if (DisplayErrors)
                        CsFec.DisplayError(oExc);
                }
            return false;
        }



        /// <summary>
        /// Sets a double value pair - i.e. the name is linked to the pre-defined value
        /// </summary>
        /// <param name="arg_sName">name to use for linkage</param>
        /// <param name="arg_dValue">value to use for linkage</param>
        public Boolean setDouble(String arg_sName, double arg_dValue)
        {
            return setDouble(arg_sName, arg_dValue, 0);
        }

        /// <summary>
        /// Sets a double value pair - i.e. the name is linked to the pre-defined value
        /// </summary>
        /// <param name="arg_sName">name to use for linkage</param>
        /// <param name="arg_dValue">value to use for linkage</param>
        /// <param name="arg_iIndex">field index</param>
        /// <returns>
        /// true or false upon error
        /// </returns>
        public Boolean setDouble(String arg_sName, double arg_dValue, int arg_iIndex)
        {
            if (isData())
                try
                {
                    IntPtr pMemberName = Marshal.StringToHGlobalAnsi(arg_sName);
                    bool bValue = (0 != FoamSetDouble(arg_dValue, pMemberName, arg_iIndex, m_hData));
                    Marshal.FreeHGlobal(pMemberName);
                    return bValue;
                }
                catch (Exception oExc)
                {
                    if (DisplayErrors)
                        CsFec.DisplayError(oExc);
                }
            return false;
        }



        /// <summary>
        /// Sets a String value pair - i.e. the name is linked to the pre-defined value
        /// </summary>
        /// <param name="arg_sName">name to use for linkage</param>
        /// <param name="arg_sValue">value to use for linkage</param>
        public Boolean setString(String arg_sName, String arg_sValue)
        {
            return setString(arg_sName, arg_sValue, 0);
        }

        /// <summary>
        /// Sets a String value pair - i.e. the name is linked to the pre-defined value
        /// </summary>
        /// <param name="arg_sName">name to use for linkage</param>
        /// <param name="arg_sValue">value to use for linkage</param>
        /// <param name="arg_iIndex">field index</param>
        /// <returns>
        /// true or false upon error
        /// </returns>
        public Boolean setString(String arg_sName, String arg_sValue, int arg_iIndex)
        {
            if (isData())
                try
                {
                    // Text is converted to the system ANSI code page, so characters outside it do
                    // not come back unchanged.
                    IntPtr pValue = Marshal.StringToHGlobalAnsi(arg_sValue);
                    IntPtr pMemberName = Marshal.StringToHGlobalAnsi(arg_sName);
                    bool bValue = (0 != FoamSetString(pValue, pMemberName, arg_iIndex, m_hData));
                    // Both ANSI copies are freed after the call, so the native side receives them
                    // only for the duration of the call.
                    Marshal.FreeHGlobal(pValue);
                    Marshal.FreeHGlobal(pMemberName);
                    return bValue;
                }
                catch (Exception oExc)
                {
                    if (DisplayErrors)
                        CsFec.DisplayError(oExc);
                }
            return false;
        }



        /// <summary>
        /// Sets a String array value pair - i.e. the name is linked to the pre-defined value
        /// </summary>
        /// <param name="arg_sName">name to use for linkage</param>
        /// <param name="arg_sValues">value to use for linkage</param>
        public Boolean setStringArray(String arg_sName, String[] arg_sValues)
        {
            int i = 0;
            bool bReturnValue = true;

            // A null array returns false before anything is removed, so the existing values stay.
            if (arg_sValues == null)
                return false;

            // kill any previous linkage, we don't need it any more and can give the memory back
            int iMembersPresent = getMemberCount(arg_sName);
            // This assumes the existing entries sit at indexes 0 to count-1. getMemberCount goes
            // through FoamPackArray first, and the removal walks that range.
            for (i = 0; i < iMembersPresent; ++i)
                removeElement(arg_sName, i);

            // The count is discarded. Only the FoamPackArray call it makes remains.
            getMemberCount(arg_sName);

            i = 0;
            // Null entries are skipped without using an index, so {"a", null, "b"} is stored as
            // "a" at 0 and "b" at 1. The result is that of the last setString call only, so an
            // earlier failure is hidden by a later success. An empty array clears the member and
            // returns true.
            foreach (String sValue in arg_sValues)
            {
                if (sValue != null)
                    bReturnValue = setString(arg_sName, sValue, i++);
            }
            return bReturnValue;
        }


        /// <summary>
        /// Sets a String array value via repeated calls to setString - i.e. the name is linked to the pre-defined values
        /// </summary>
        /// <param name="arg_sName">name to use for linkage</param>
        /// <param name="arg_sValues">values to use for linkage</param>
        public Boolean setStringArray2(String arg_sName, params String[] arg_sValues)
        {
            // With params, a call with no values passes an empty array, which clears the member
            // and returns true. An explicit null still returns false.
            return setStringArray(arg_sName, arg_sValues);
        }



        /// <summary>
        /// Sets a hashed String value pair - i.e. the name is linked to the pre-defined value
        /// </summary>
        /// <param name="arg_sName">name to use for linkage</param>
        /// <param name="arg_sValue">value to use for linkage</param>
        public Boolean setStringCrypt(String arg_sName, String arg_sValue)
        {
            return setStringCrypt(arg_sName, arg_sValue, 0);
        }

        /// <summary>
        /// Sets a hashed String value pair - i.e. the name is linked to the pre-defined value
        /// </summary>
        /// <param name="arg_sName">name to use for linkage</param>
        /// <param name="arg_sValue">value to use for linkage</param>
        /// <param name="arg_iIndex">field index</param>
        /// <returns>
        /// true or false upon error
        /// </returns>
        public Boolean setStringCrypt(String arg_sName, String arg_sValue, int arg_iIndex)
        {
            if (isData())
                try
                {
                    IntPtr pValue = Marshal.StringToHGlobalAnsi(arg_sValue);
                    IntPtr pMemberName = Marshal.StringToHGlobalAnsi(arg_sName);
                    bool bValue = (0 != FoamSetStringCrypt(pValue, pMemberName, arg_iIndex, m_hData));
                    Marshal.FreeHGlobal(pValue);
                    Marshal.FreeHGlobal(pMemberName);
                    return bValue;
                }
                catch (Exception oExc)
                {
                    if (DisplayErrors)
                        CsFec.DisplayError(oExc);
                }
            return false;
        }



        /// <summary>
        /// Sets a hashed String array value pair - i.e. the name is linked to the pre-defined value
        /// </summary>
        /// <param name="arg_sName">name to use for linkage</param>
        /// <param name="arg_sValues">value to use for linkage</param>
        public Boolean setStringArrayCrypt(String arg_sName, String[] arg_sValues)
        {
            int i = 0;
            bool bReturnValue = true;

            if (arg_sValues == null)
                return false;

            // kill any previous linkage, we don't need it any more and can give the memory back
            int iMembersPresent = getMemberCount(arg_sName);
            // Same removal as setStringArray: indexes 0 to count-1, as reported after
            // FoamPackArray.
            for (i = 0; i < iMembersPresent; ++i)
                removeElement(arg_sName, i);

            // The count is discarded, as in setStringArray.
            getMemberCount(arg_sName);

            i = 0;
            // Null entries are skipped without using an index, and only the last setStringCrypt
            // result is returned.
            foreach (String sValue in arg_sValues)
            {
                if (sValue != null)
                    bReturnValue = setStringCrypt(arg_sName, sValue, i++);
            }
            return bReturnValue;
        }


        /// <summary>
        /// Sets a hashed String array value via repeated calls to setStringCrypt - i.e. the name is linked to the pre-defined values
        /// </summary>
        /// <param name="arg_sName">name to use for linkage</param>
        /// <param name="arg_sValues">value to use for linkage</param>
        public Boolean setStringArray2Crypt(String arg_sName, params String[] arg_sValues)
        {
            // With no values given, the member is cleared and true is returned, as for
            // setStringArray2.
            return setStringArrayCrypt(arg_sName, arg_sValues);
        }



        /// <summary>
        /// Sets a binary value pair - i.e. the name is linked to the pre-defined value
        /// </summary>
        /// <param name="arg_sName">name to use for linkage</param>
        /// <param name="arg_abData">value to use for linkage</param>
        public Boolean setBin(String arg_sName, byte[] arg_abData)
        {
            return setBin(arg_sName, arg_abData, 0);
        }

        /// <summary>
        /// Sets a binary value pair - i.e. the name is linked to the pre-defined value
        /// </summary>
        /// <param name="arg_sName">name to use for linkage</param>
        /// <param name="arg_abData">value to use for linkage</param>
        /// <param name="arg_iIndex">field index</param>
        /// <returns>
        /// true or false upon error
        /// </returns>
        public Boolean setBin(String arg_sName, byte[] arg_abData, int arg_iIndex)
        {
            if (isData())
                try
                {
                    // A null array returns false. An empty array is passed on with length 0.
                    if (arg_abData == null) return false;
                    Int32 iLength = arg_abData.Length;
                    IntPtr pMemberName = Marshal.StringToHGlobalAnsi(arg_sName);
                    bool bValue = (0 != FoamSetBin(arg_abData, iLength, pMemberName, arg_iIndex, m_hData));
                    Marshal.FreeHGlobal(pMemberName);
                    return bValue;
                }
                catch (Exception oExc)
                {
                    if (DisplayErrors)
                        CsFec.DisplayError(oExc);
                }
            return false;
        }



        /// <summary>
        /// Sets a hashed binary value pair - i.e. the name is linked to the pre-defined value
        /// </summary>
        /// <param name="arg_sName">name to use for linkage</param>
        /// <param name="arg_abData">value to use for linkage</param>
        public Boolean setBinCrypt(String arg_sName, byte[] arg_abData)
        {
            return setBinCrypt(arg_sName, arg_abData, 0);
        }

        /// <summary>
        /// Sets a hashed binary value pair - i.e. the name is linked to the pre-defined value
        /// </summary>
        /// <param name="arg_sName">name to use for linkage</param>
        /// <param name="arg_abData">value to use for linkage</param>
        /// <param name="arg_iIndex">field index</param>
        /// <returns>
        /// true or false upon error
        /// </returns>
        public Boolean setBinCrypt(String arg_sName, byte[] arg_abData, int arg_iIndex)
        {
            if (isData())
                try
                {
                    if (arg_abData == null) return false;
                    Int32 iLength = arg_abData.Length;
                    IntPtr pMemberName = Marshal.StringToHGlobalAnsi(arg_sName);
                    bool bValue = (0 != FoamSetBinCrypt(arg_abData, iLength, pMemberName, arg_iIndex, m_hData));
                    Marshal.FreeHGlobal(pMemberName);
                    return bValue;
                }
                catch (Exception oExc)
                {
                    if (DisplayErrors)
                        CsFec.DisplayError(oExc);
                }
            return false;
        }



        /// <summary>
        /// Sets a file link - i.e. the name is linked to the File Provider linkage within the c++ object
        /// </summary>
        /// <param name="arg_sName">name to use for linkage</param>
        /// <param name="arg_sFileName">file name of the provider file to use for linkage</param>
        public Boolean setFile(String arg_sName, String arg_sFileName)
        {
            return setFile(arg_sName, arg_sFileName, 0);
        }

        /// <summary>
        /// Sets a file link - i.e. the name is linked to the File Provider linkage within the c++ object
        /// </summary>
        /// <param name="arg_sName">name to use for linkage</param>
        /// <param name="arg_sFileName">file name of the provider file to use for linkage</param>
        /// <param name="arg_iIndex">field index</param>
        /// <returns>
        /// true or false upon error
        /// </returns>
        public bool setFile(String arg_sName, String arg_sFileName, int arg_iIndex)
        {
            // Unlike the other setters, this one has no try block, so exceptions from the native
            // call reach the caller.
            if (!isData()) return false;

            IntPtr pFileName = Marshal.StringToHGlobalAnsi(arg_sFileName);
            IntPtr pMemberName = Marshal.StringToHGlobalAnsi(arg_sName);

            bool bValue = (0 != FoamSetFileByName(pFileName, pMemberName, arg_iIndex, m_hData));

            Marshal.FreeHGlobal(pFileName);
            Marshal.FreeHGlobal(pMemberName);

            return bValue;
        }

        #endregion setXXXX() functions


        /// <summary>
        /// copies element >arg_sMemberName< from >arg_roSource< to <b>this</b> c++ object
        /// </summary>
        /// <param name="arg_roSource">source data unit</param>
        /// <param name="arg_sMemberName">element name</param>
        /// <returns>
        /// true or false upon error
        /// </returns>
        public Boolean copyElementFrom(ref CsFoamDataUnit arg_roSource, String arg_sMemberName)
        {
            // Index -1 means every index of the member is copied.
            return copyElementFrom(ref arg_roSource, arg_sMemberName, -1);
        }

        /// <summary>
        /// copies element >arg_sMemberName< and field index >arg_iIndex< from >arg_roSource< to <b>this</b> c++ object
        /// </summary>
        /// <param name="arg_roSource">source data unit</param>
        /// <param name="arg_sMemberName">element name</param>
        /// <param name="arg_iIndex">element field index</param>
        /// <returns>
        /// true or false upon error
        /// </returns>
        public Boolean copyElementFrom(ref CsFoamDataUnit arg_roSource, String arg_sMemberName, int arg_iIndex)
        {
            // With a null name, every top-level element of the source is copied in order. The
            // first failure stops the copy and returns false, leaving the earlier elements already
            // copied.
            if (arg_sMemberName == null) // copy all
            {
                String sCorrectMemberName = null;
                IntPtr oEnum = NULLEnumHandle;
                for (FOAM_DATA_TYPE nType = arg_roSource.getFirstElement(ref sCorrectMemberName, ref oEnum);
                    nType != FOAM_DATA_TYPE.FoamTypeInvalid;
                    nType = arg_roSource.getNextElement(ref sCorrectMemberName, ref oEnum))
                {
                    if (!copyElementFrom(ref arg_roSource, sCorrectMemberName))
                        return false;
                }
                return true;
            }
            else // copy element
            {
                int iCurrentIndex = arg_iIndex;
                String sCorrectMemberName;
                // The same variable is both the requested index and the storage for the corrected
                // one.
                if ((sCorrectMemberName = getCorrectMemberName(arg_sMemberName, iCurrentIndex, ref iCurrentIndex)) != null)
                {
                    FOAM_DATA_TYPE nType;
                    // A member that the source lacks makes the copy return false without touching
                    // this unit.
                    if ((nType = arg_roSource.getElementType(sCorrectMemberName)) != FOAM_DATA_TYPE.FoamTypeInvalid)
                    {
                        bool bSuccess = true;
                        FOAM_DATA_TYPE nCurrentType = getElementType(sCorrectMemberName);
                        // If this unit holds the member with a different type, the member is
                        // removed with index -1 before copying. This way the stored type always
                        // follows the source.
                        if ((nCurrentType != FOAM_DATA_TYPE.FoamTypeInvalid) && (nCurrentType != nType))
                            removeElement(sCorrectMemberName, -1);
                        // Index -1 copies each index the source has, one at a time, by recursion.
                        // The first failure ends the walk.
                        if (iCurrentIndex == -1)
                        {
                            IntPtr oEnum = NULLEnumHandle;
                            int iIndex = arg_roSource.getFirstIndex(sCorrectMemberName, ref oEnum);
                            while ((iIndex != -1) && (bSuccess != false))
                            {
                                bSuccess = copyElementFrom(ref arg_roSource, sCorrectMemberName, iIndex);
                                iIndex = arg_roSource.getNextIndex(sCorrectMemberName, ref oEnum);
                            }
                        }
                        else
                        {
                            // A getter sets 0 when the source read fails; the sub unit case reads none.
                            int iErrorStorage = 1;
                            CsFoamDataUnit oSubSource, oSubTarget;
                            // Types without a case here, such as UChar, StringCrypt, Bin, File and
                            // DataUnit, fall to the default branch and make the copy report
                            // failure.
                            switch (nType)
                            {
                                case FOAM_DATA_TYPE.FoamTypeBool:
                                    setBool(sCorrectMemberName, arg_roSource.getBool(sCorrectMemberName, false, ref iErrorStorage, iCurrentIndex), iCurrentIndex);
                                    break;
                                case FOAM_DATA_TYPE.FoamTypeChar:
                                    setChar(sCorrectMemberName, arg_roSource.getChar(sCorrectMemberName, ' ', ref iErrorStorage, iCurrentIndex), iCurrentIndex);
                                    break;
                                case FOAM_DATA_TYPE.FoamTypeShort:
                                    setShort(sCorrectMemberName, arg_roSource.getShort(sCorrectMemberName, 0, ref iErrorStorage, iCurrentIndex), iCurrentIndex);
                                    break;
                                case FOAM_DATA_TYPE.FoamTypeUShort:
                                    setUShort(sCorrectMemberName, arg_roSource.getUShort(sCorrectMemberName, 0, ref iErrorStorage, iCurrentIndex), iCurrentIndex);
                                    break;
                                case FOAM_DATA_TYPE.FoamTypeLong:
                                    setLong(sCorrectMemberName, arg_roSource.getLong(sCorrectMemberName, 0, ref iErrorStorage, iCurrentIndex), iCurrentIndex);
                                    break;
                                case FOAM_DATA_TYPE.FoamTypeULong:
                                    setULong(sCorrectMemberName, arg_roSource.getULong(sCorrectMemberName, 0, ref iErrorStorage, iCurrentIndex), iCurrentIndex);
                                    break;
                                case FOAM_DATA_TYPE.FoamTypeLongLong:
                                    setLongLong(sCorrectMemberName, arg_roSource.getLongLong(sCorrectMemberName, 0, ref iErrorStorage, iCurrentIndex), iCurrentIndex);
                                    break;
                                case FOAM_DATA_TYPE.FoamTypeULongLong:
                                    setULongLong(sCorrectMemberName, arg_roSource.getULongLong(sCorrectMemberName, 0, ref iErrorStorage, iCurrentIndex), iCurrentIndex);
                                    break;
                                case FOAM_DATA_TYPE.FoamTypeFloat:
                                    setFloat(sCorrectMemberName, arg_roSource.getFloat(sCorrectMemberName, 0, ref iErrorStorage, iCurrentIndex), iCurrentIndex);
                                    break;
                                case FOAM_DATA_TYPE.FoamTypeDouble:
                                    setDouble(sCorrectMemberName, arg_roSource.getDouble(sCorrectMemberName, 0, ref iErrorStorage, iCurrentIndex), iCurrentIndex);
                                    break;
                                case FOAM_DATA_TYPE.FoamTypeString:
                                    setString(sCorrectMemberName, arg_roSource.getString(sCorrectMemberName, null, ref iErrorStorage, iCurrentIndex), iCurrentIndex);
                                    break;
                                case FOAM_DATA_TYPE.FoamTypeStruct:
                                    // The source's sub unit is wrapped without ownership, because
                                    // it stays inside the source.
                                    oSubSource = new CsFoamDataUnit(arg_roSource.getSubUnit(sCorrectMemberName, iCurrentIndex));
                                    if (oSubSource.isData())
                                    {
                                        oSubTarget = new CsFoamDataUnit(getSubUnit(sCorrectMemberName, iCurrentIndex));
                                        // If this unit has no sub unit there yet, the source's sub
                                        // unit is inserted. Otherwise the two are merged element
                                        // by element.
                                        if (!oSubTarget.isData())
                                            insertElementAsSubUnit(ref oSubSource, sCorrectMemberName, iCurrentIndex);
                                        else
                                        {
                                            IntPtr oEnum = NULLEnumHandle;
                                            String sElementMemberName = null;
                                            for (FOAM_DATA_TYPE nElementType = oSubSource.getFirstElement(ref sElementMemberName, ref oEnum);
                                                nElementType != FOAM_DATA_TYPE.FoamTypeInvalid;
                                                nElementType = oSubSource.getNextElement(ref sElementMemberName, ref oEnum))
                                            {
                                                // The merge stops at the first element that fails to
                                                // copy, and bSuccess keeps the false result.
                                                if (bSuccess &= oSubTarget.copyElementFrom(ref oSubSource, sElementMemberName))
                                                    ;
                                                else break;
                                            }
                                        }
                                    }
                                    else
                                        bSuccess = false;
                                    break;
                                default:
                                    bSuccess = false;
                                    break;
                            }
                            if (iErrorStorage == 0)
                                bSuccess = false;
                        }
                        if (sCorrectMemberName != arg_sMemberName)
                            sCorrectMemberName = null;
                        return bSuccess;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// reads a complete CsFoamDataUnit object from a file
        /// </summary>
        /// <param name="arg_sFileName">file name to read from</param>
        /// <returns>true or false upon success / failure</returns>
        public bool readData(String arg_sFileName)
        {
            bool bValue = false;
            // A null or empty name, or a file that does not exist, returns false before any
            // connection is opened.
            if ((arg_sFileName != null) && (arg_sFileName.Length > 0))
            {
                if (!System.IO.File.Exists(arg_sFileName))
                    return false;

                CsFoamConnection tmpFoamCon = new CsFoamConnection("file/" + arg_sFileName);
                if (tmpFoamCon.isOk())
                {
                    // The connection is handed this wrapper as the target of the read.
                    bValue = tmpFoamCon.receiveData(this);
                    tmpFoamCon.disconnectFromServer();
                }
            }
            return bValue;
        }

        #endregion public member functions


        /// <summary>
        /// implements IDisposable
        /// </summary>
        public void Dispose()
        {
            // The disposed flag makes the body run once. The finalizer still runs after an
            // explicit Dispose and then finds nothing to do.
            if (!disposed)
            {
                // Only an owning wrapper resets here. A non-owning wrapper keeps its handle value
                // after Dispose, so isData() can still report true.
                if (m_bAutodelete)
                    resetObject();

                disposed = true;
            }
        }


        #region constants

        /// <summary>
        /// constant for a "no object" state of c++ objects handled by CsDataUnit wrappers
        /// </summary>
        public static IntPtr NULLDataUnit = IntPtr.Zero;

        /// <summary>
        /// constant for a "no object" state of c++ objects handled by CsDataUnit wrappers
        /// </summary>
        public static IntPtr NULLEnumHandle = IntPtr.Zero;

        #endregion constants
    }
}
