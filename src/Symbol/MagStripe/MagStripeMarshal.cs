/*
 * Wraps the native magnetic-stripe reader library in managed calls that turn a non-success status
 * into an OperationFailureException carrying that status. The static Find methods enumerate
 * devices without an open reader. They work through a find handle that FindFirst creates, FindNext
 * advances and FindClose releases. Every instance method passes the handle held in the owning
 * Reader's m_hReader field, which Open writes, so Open must succeed before the others are useful.
 * Settings pass through an unmanaged buffer that AccessMagStripeSetting allocates, marshals,
 * unmarshals and frees around the native get and send calls.
 */
using System;
using System.Runtime.InteropServices;
using Symbol.Marshaller;

namespace Symbol.MagStripe
{
    internal class MagStripeMarshal
    {
        #region Constants

        /// <summary>
        /// Longest preamble or postamble in characters; the setters in MagStripeParams reject
        /// longer strings.
        /// </summary>
        public const int MaxPrePostSize      = 10;
        public const int MaxTrackNum         = 3;
        /// <summary>
        /// Longest track format string; the Track1Format, Track2Format and Track3Format setters
        /// reject longer values.
        /// </summary>
        public const int TrackFormatLength   = 5;
        public const int MaxReservedCharNum  = 6;
        public const int MaxAFldNum          = 6;
        public const int MaxAFldLength       = 6;
        public const int MaxSCmdNum          = 4;
        public const int MaxSCmdLength       = 40;
        public const int MaxFFldNum          = 16;
        public const int MaxFFldLength       = 20;
        public const int MaxStringLength     = 260;

        #endregion

        /// <summary>
        /// Owning reader; its m_hReader field holds the native handle that Open fills and every
        /// instance call passes.
        /// </summary>
        private Reader m_clsReader;

        #region MSRAPI32.DLL Imports

        [DllImport("MSRAPI32.dll")]
        private static extern uint MSR_FindFirst(ref MSR_FINDINFO ipFI, ref IntPtr ipFindHandle);
        [DllImport("MSRAPI32.dll")]
        private static extern uint MSR_FindNext(ref MSR_FINDINFO ipFI, IntPtr ipFindHandle);
        [DllImport("MSRAPI32.dll")]
        private static extern uint MSR_FindClose(IntPtr ipFindHandle);

        /// <summary>
        /// The handle comes back through the out parameter, so Open can write it straight into the
        /// Reader's field.
        /// </summary>
        [DllImport("MSRAPI32.dll")]
        private static extern uint MSR_Open(string sDeviceName, string sPortName, out IntPtr iphReader);
        [DllImport("MSRAPI32.dll")]
        private static extern uint MSR_Close(IntPtr hReader);
        [DllImport("MSRAPI32.dll")]
        private static extern uint MSR_GetVersion(IntPtr hReader, ref MSR_VERSIONINFO ipVI);
        [DllImport("MSRAPI32.dll")]
        private static extern uint MSR_ReadUnbuffer(IntPtr hReader, IntPtr ipData, UInt32 uTimeOut);
        [DllImport("MSRAPI32.dll")]
        private static extern uint MSR_Flush(IntPtr hReader);
        /// <summary>
        /// Reports six 32-bit flags: sampled and decoded, for each of the three tracks.
        /// </summary>
        [DllImport("MSRAPI32.dll")]
        private static extern uint MSR_GetStatus(IntPtr hReader,
                                                ref UInt32 uTrack1Sampled, ref UInt32 uTrack2Sampled, ref UInt32 uTrack3Sampled,
                                                ref UInt32 uTrack1Decode,  ref UInt32 uTrack2Decode,  ref UInt32 uTrack3Decode);
        [DllImport("MSRAPI32.dll")]
        private static extern uint MSR_GetSetting(IntPtr hReader, IntPtr ipstMsrSetting);
        [DllImport("MSRAPI32.dll")]
        private static extern uint MSR_SendSetting(IntPtr hReader, IntPtr ipstMsrSetting);

        /// <summary>
        /// The native call writes its result into caller-supplied unmanaged memory, sized here from
        /// the caller's array.
        /// </summary>
        [DllImport("MSRAPI32.dll")]
        private static extern uint MSR_GetPINBlock(IntPtr hReader, string sPANDataBuffer, byte bEncryption_Format, UInt16 uWait_Time, IntPtr ipEncryptedKSNECPAN);


        #endregion

        #region MagStripeMarshal Functions

        public MagStripeMarshal(Reader clsReader)
        {
            m_clsReader = clsReader;
        }

        /// <summary>
        /// Starts device enumeration; on success ipFindHandle holds the handle that FindNext and
        /// FindClose take, and any other status throws.
        /// </summary>
        public static void FindFirst(ref MSR_FINDINFO findInfo, ref IntPtr ipFindHandle)
        {
            Results eRet = (Results) MSR_FindFirst( ref findInfo, ref ipFindHandle );
            if (eRet != Results.SUCCESS)
            {
                throw new Symbol.Exceptions.OperationFailureException("MSR_FindFirst " + eRet, eRet);
            }
        }

        /// <summary>
        /// Returns true when another entry was written into findInfo and false when the native call
        /// reports MSR3000_ERR_NODATA, which ends the loop; any other status throws, so callers
        /// loop until false and then call FindClose.
        /// </summary>
        public static bool FindNext(ref MSR_FINDINFO findInfo, IntPtr ipFindHandle)
        {
            Results eRet = (Results) MSR_FindNext(ref findInfo, ipFindHandle);
            if (eRet == Results.MSR3000_ERR_NODATA) return false;
            if (eRet == Results.SUCCESS) return true;
            throw new Symbol.Exceptions.OperationFailureException("MSR_FindNext" + eRet, eRet);
        }

        public static void FindClose(IntPtr ipFindHandle)
        {
            Results eRet = (Results) MSR_FindClose(ipFindHandle);
            if (eRet != Results.SUCCESS)
            {
                throw new Symbol.Exceptions.OperationFailureException("MSR_FindClose" + eRet, eRet);
            }
        }

        /// <summary>
        /// The native call expects decorated names: device "Drv" becomes "Drv.DLL" and port "COM1"
        /// becomes "COM1:".
        /// </summary>
        public void Open(string sDeviceName, string sPortName)
        {
            string p1 = (sDeviceName + ".DLL");
            string p2 = (sPortName + ":");
            Results eRet = (Results) MSR_Open(p1, p2, out m_clsReader.m_hReader);
            if (eRet != Results.SUCCESS)
            {
                throw new Symbol.Exceptions.OperationFailureException("MSR_Open " + eRet, eRet);
            }
        }

        public void Close()
        {
            Results eRet = (Results)MSR_Close(m_clsReader.m_hReader);
            if (eRet != Results.SUCCESS)
            {
                throw new Symbol.Exceptions.OperationFailureException("MSR_Close " + eRet, eRet);
            }
        }

        public void GetVersion(ref MSR_VERSIONINFO versionInfo)
        {
            Results eRet = (Results) MSR_GetVersion(m_clsReader.m_hReader, ref versionInfo);
            if (eRet != Results.SUCCESS)
            {
                throw new Symbol.Exceptions.OperationFailureException("MSR_GetVersion", eRet);
            }
        }

        /// <summary>
        /// Reads one unbuffered record into a 2048-byte unmanaged buffer and converts it into
        /// sData. Failures throw, so the return value is always the SUCCESS code cast to uint.
        /// </summary>
        public uint ReadUnbuffer(ref string sData)
        {
            Results eRet = Results.SUCCESS;
            
            IntPtr ipData = SymbolMarshal.AllocHGlobal(2048);
            eRet = (Results)MSR_ReadUnbuffer(m_clsReader.m_hReader, ipData, 0);
            if (eRet != Results.SUCCESS)
            {
                // The buffer is freed before throwing so the failure path does not leak it.
                SymbolMarshal.FreeHGlobal(ipData);
                throw new Symbol.Exceptions.OperationFailureException("MSR_ReadUnbuffer", eRet);
            }
            SymbolMarshal.UnmarshalStringFrom( ipData, 0, ref sData, 2048, false);
            SymbolMarshal.FreeHGlobal(ipData);
            return (uint)eRet;
        }

        public void Flush()
        {
            Results eRet = (Results)MSR_Flush(m_clsReader.m_hReader);
            if (eRet != Results.SUCCESS)
            {
                throw new Symbol.Exceptions.OperationFailureException("MSR_Flush", eRet);
            }
        }

        /// <summary>
        /// The native call fills six integers through ref parameters, and each is turned into a
        /// bool for the caller.
        /// </summary>
        public void GetStatus(ref bool bTrack1Sampled, ref bool bTrack2Sampled, ref bool bTrack3Sampled,
                                ref bool bTrack1Decode,  ref bool bTrack2Decode,  ref bool bTrack3Decode)
        {
            UInt32 uiTrack1Sampled=0;
            UInt32 uiTrack2Sampled=0;
            UInt32 uiTrack3Sampled=0;
            UInt32 uiTrack1Decode=0;
            UInt32 uiTrack2Decode=0;
            UInt32 uiTrack3Decode=0;
            Results eRet = (Results)MSR_GetStatus(m_clsReader.m_hReader, ref uiTrack1Sampled, ref uiTrack2Sampled, ref uiTrack3Sampled,
                                                                         ref uiTrack1Decode, ref uiTrack2Decode, ref uiTrack3Decode);
            if (eRet != Results.SUCCESS)
            {
                throw new Symbol.Exceptions.OperationFailureException("MSR_GetStatus", eRet);
            }

            // Convert.ToBoolean maps 0 to false and any nonzero value, not just 1, to true.
            bTrack1Sampled = System.Convert.ToBoolean(uiTrack1Sampled);
            bTrack2Sampled = System.Convert.ToBoolean(uiTrack2Sampled);
            bTrack3Sampled = System.Convert.ToBoolean(uiTrack3Sampled);
            bTrack1Decode  = System.Convert.ToBoolean(uiTrack1Decode);
            bTrack2Decode  = System.Convert.ToBoolean(uiTrack2Decode);
            bTrack3Decode  = System.Convert.ToBoolean(uiTrack3Decode);            

        }

        /// <summary>
        /// Lets the setting object size and own the unmanaged buffer. The object is refreshed only
        /// on SUCCESS; on any other status it keeps its earlier values and nothing is thrown. The
        /// buffer is freed on both paths.
        /// </summary>
        public void GetSetting( AccessMagStripeSetting msrSetting )
        {
            IntPtr ipSetting = msrSetting.AllocMarshalPtr();
            Results eRet = (Results)MSR_GetSetting(m_clsReader.m_hReader, ipSetting);
            if (eRet == Results.SUCCESS)
            {
                msrSetting.UnmarshalFrom(ipSetting, 0);
            }
            msrSetting.FreeMarshalPtr(ipSetting);
        }
        
        public void SendSetting(AccessMagStripeSetting msrSetting)
        {        
            IntPtr ipSetting = msrSetting.AllocMarshalPtr();            
            // The current values must be marshalled into the buffer before the native call reads
            // it.
            msrSetting.MarshalTo(ipSetting, 0);
            Results eRet = (Results)MSR_SendSetting(m_clsReader.m_hReader, ipSetting);
            // Freed before the status check, so the buffer is released even when the method
            // throws.
            msrSetting.FreeMarshalPtr(ipSetting);
            if (eRet != Results.SUCCESS)
            {
                throw new Symbol.Exceptions.OperationFailureException("MSR_SendSetting", eRet);
            }
        }

        /// <summary>
        /// The caller's array length sets how many bytes are exchanged. The buffer is zero-filled
        /// first, so any bytes the native call leaves unwritten come back as 0. The array is
        /// overwritten only on SUCCESS, and the return value is always the SUCCESS code.
        /// </summary>
        public uint GetPINBlock(string sPANData, byte btEncryptionFormat, UInt16 ushPINEntryTimeout, ref byte[] baEncryptedPINData)
        {
            IntPtr ipEncryptedPINData = SymbolMarshal.AllocHGlobal(baEncryptedPINData.Length);
            for (int i = 0; i < baEncryptedPINData.Length; ++i)
            {
                Marshal.WriteByte(ipEncryptedPINData, i, 0);
            }

            Results eRet = (Results)MSR_GetPINBlock(m_clsReader.m_hReader, sPANData, btEncryptionFormat, ushPINEntryTimeout, ipEncryptedPINData);
            if (eRet != Results.SUCCESS)
            {
                // The buffer is freed before throwing, and on failure the caller's array keeps its
                // old contents.
                SymbolMarshal.FreeHGlobal(ipEncryptedPINData);
                throw new Symbol.Exceptions.OperationFailureException("MSR_GetPINBlock", eRet);
            }

            for (int i = 0; i < baEncryptedPINData.Length; ++i)
            {
                baEncryptedPINData[i] = Marshal.ReadByte(ipEncryptedPINData, i);
            }

            SymbolMarshal.FreeHGlobal(ipEncryptedPINData);
            return (uint)eRet;
        }


        #endregion
    }
}
