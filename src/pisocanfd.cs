/*
 * Exposes the native functions of pisocanfd_x86.dll to C# as static P/Invoke methods on a single
 * class. They cover board discovery and activation, per-port setup (bit rates, filters, operating
 * mode, FIFO and CRC settings), status and diagnostics, interrupt handling, and sending and
 * receiving frames. No managed logic or state sits between the caller and the library: each call
 * goes straight to the native export of the same name. Results come back through out parameters
 * and a UInt16 return value whose meaning the native library defines. A board is addressed by a
 * Byte number, and a port within it by a second Byte.
 */
using System;
using System.Runtime.InteropServices;

namespace pisocanfd_net
{
	/// <summary>
	/// Holds only static extern declarations, so an instance carries no state. Each import names
	/// its EntryPoint explicitly, so a C# method can be renamed without breaking the binding, but
	/// editing an EntryPoint string changes which export is called. No import sets
	/// CallingConvention or CharSet, so the default Winapi convention applies and the native
	/// exports must match it.
	/// </summary>
	public class PISOCANFD
	{
		/// <summary>
		/// The runtime loads the DLL on the first call to any of these methods, not when the class
		/// loads. If the DLL is missing, that call throws DllNotFoundException; if an export is
		/// missing, it throws EntryPointNotFoundException.
		/// </summary>
		[DllImport("pisocanfd_x86.dll", EntryPoint = "CANFD_GetDllVersion")]
		public static extern UInt16 CANFD_GetDllVersion(out UInt16 DLLVer);

		/// <summary>
		/// All eight out parameters are filled by one native call. Each out Byte or out UInt16 is
		/// passed as a pointer to a single value of that width, so the native prototype must use
		/// matching sizes.
		/// </summary>
		[DllImport("pisocanfd_x86.dll", EntryPoint = "CANFD_GetBoardInf")]
		public static extern UInt16 CANFD_GetBoardInf(Byte BoardNo, out UInt16 wVID, out UInt16 wDID, out UInt16 wSVID, out UInt16 wSDID, out UInt16 wSAuxID, out UInt16 wIrqNo, out Byte BoardID, out Byte BoardSwitchNo);

		[DllImport("pisocanfd_x86.dll", EntryPoint = "CANFD_TotalBoard")]
		public static extern UInt16 CANFD_TotalBoard(out Byte BoardNo);

		[DllImport("pisocanfd_x86.dll", EntryPoint = "CANFD_GetCardBoardSwitchNo")]
		public static extern UInt16 CANFD_GetCardBoardSwitchNo(Byte BoardNo, out Byte BoardSwitchNo);

		[DllImport("pisocanfd_x86.dll", EntryPoint = "CANFD_GetCardBoardID")]
		public static extern UInt16 CANFD_GetCardBoardID(Byte BoardNo, out Byte BoardID);

		[DllImport("pisocanfd_x86.dll", EntryPoint = "CANFD_GetCardPortNum")]
		public static extern UInt16 CANFD_GetCardPortNum(Byte BoardNo, out Byte PortNum);

		[DllImport("pisocanfd_x86.dll", EntryPoint = "CANFD_GetCardFPGAFWVer")]
		public static extern UInt16 CANFD_GetCardFPGAFWVer(Byte BoardNo, out Byte FPGAFWVer);

		[DllImport("pisocanfd_x86.dll", EntryPoint = "CANFD_ActiveBoard")]
		public static extern UInt16 CANFD_ActiveBoard(Byte BoardNo);

		[DllImport("pisocanfd_x86.dll", EntryPoint = "CANFD_CloseBoard")]
		public static extern UInt16 CANFD_CloseBoard(Byte BoardNo);

		[DllImport("pisocanfd_x86.dll", EntryPoint = "CANFD_BoardIsActive")]
		public static extern UInt16 CANFD_BoardIsActive(Byte BoardNo, out Byte IsActive);

		[DllImport("pisocanfd_x86.dll", EntryPoint = "CANFD_Reset")]
		public static extern UInt16 CANFD_Reset(Byte BoardNo, Byte Port);

		[DllImport("pisocanfd_x86.dll", EntryPoint = "CANFD_Init")]
		public static extern UInt16 CANFD_Init(Byte BoardNo, Byte Port);

		/// <summary>
		/// Takes two rates because a CAN FD frame has an arbitration phase and a separate data
		/// phase; both rates are passed by value as UInt32.
		/// </summary>
		[DllImport("pisocanfd_x86.dll", EntryPoint = "CANFD_SetBitRate")]
		public static extern UInt16 CANFD_SetBitRate(Byte BoardNo, Byte Port, UInt32 NormalBitRate, UInt32 DataBitRate);

		[DllImport("pisocanfd_x86.dll", EntryPoint = "CANFD_SetBitRateWithSP")]
		public static extern UInt16 CANFD_SetBitRateWithSP(Byte BoardNo, Byte Port, UInt32 NormalBitRate, UInt32 DataBitRate, UInt16 NormalSP, UInt16 DataSP);

		[DllImport("pisocanfd_x86.dll", EntryPoint = "CANFD_GetBitRate")]
		public static extern UInt16 CANFD_GetBitRate(Byte BoardNo, Byte Port, out UInt32 NormalBitRate, out UInt32 DataBitRate);

		[DllImport("pisocanfd_x86.dll", EntryPoint = "CANFD_GetBitRateWithSP")]
		public static extern UInt16 CANFD_GetBitRateWithSP(Byte BoardNo, Byte Port, out UInt32 NormalBitRate, out UInt32 DataBitRate, out UInt16 NormalSP, out UInt16 DataSP);

		[DllImport("pisocanfd_x86.dll", EntryPoint = "CANFD_SetFilterAllPass")]
		public static extern UInt16 CANFD_SetFilterAllPass(Byte BoardNo, Byte Port);

		[DllImport("pisocanfd_x86.dll", EntryPoint = "CANFD_SetFilterFormat")]
		public static extern UInt16 CANFD_SetFilterFormat(Byte BoardNo, Byte Port, Byte inFormat);

		/// <summary>
		/// The acceptance and mask values are 32 bits wide, enough to hold a 29-bit extended CAN
		/// identifier.
		/// </summary>
		[DllImport("pisocanfd_x86.dll", EntryPoint = "CANFD_SetFilter")]
		public static extern UInt16 CANFD_SetFilter(Byte BoardNo, Byte Port, Byte inFormat, UInt32 inAcceptance, UInt32 inMask);

		[DllImport("pisocanfd_x86.dll", EntryPoint = "CANFD_SetOPMode")]
		public static extern UInt16 CANFD_SetOPMode(Byte BoardNo, Byte Port, Byte OPMode);

		[DllImport("pisocanfd_x86.dll", EntryPoint = "CANFD_GetOPMode")]
		public static extern UInt16 CANFD_GetOPMode(Byte BoardNo, Byte Port, out Byte OPMode);

		[DllImport("pisocanfd_x86.dll", EntryPoint = "CANFD_SetISOCRCEn")]
		public static extern UInt16 CANFD_SetISOCRCEn(Byte BoardNo, Byte Port, Byte ISOCRCEn);

		[DllImport("pisocanfd_x86.dll", EntryPoint = "CANFD_GetISOCRCEn")]
		public static extern UInt16 CANFD_GetISOCRCEn(Byte BoardNo, Byte Port, out Byte ISOCRCEn);

		[DllImport("pisocanfd_x86.dll", EntryPoint = "CANFD_SetFIFOStatus")]
		public static extern UInt16 CANFD_SetFIFOStatus(Byte BoardNo, Byte Port, Byte FIFOState);

		[DllImport("pisocanfd_x86.dll", EntryPoint = "CANFD_GetFIFOStatus")]
		public static extern UInt16 CANFD_GetFIFOStatus(Byte BoardNo, Byte Port, out Byte FIFOState);

		[DllImport("pisocanfd_x86.dll", EntryPoint = "CANFD_GetCANStatus")]
		public static extern UInt16 CANFD_GetCANStatus(Byte BoardNo, Byte Port, out UInt16 CANStatus, out Byte TxErrorCount, out Byte RxErrorCount);

		[DllImport("pisocanfd_x86.dll", EntryPoint = "CANFD_GetBUSDiagnostic")]
		public static extern UInt16 CANFD_GetBUSDiagnostic(Byte BoardNo, Byte Port, out UInt32 BUSDiag0, out UInt32 BUSDiag1);

		[DllImport("pisocanfd_x86.dll", EntryPoint = "CANFD_InstallIrq")]
		public static extern UInt16 CANFD_InstallIrq(Byte BoardNo);

		[DllImport("pisocanfd_x86.dll", EntryPoint = "CANFD_RemoveIrq")]
		public static extern UInt16 CANFD_RemoveIrq(Byte BoardNo);

		[DllImport("pisocanfd_x86.dll", EntryPoint = "CANFD_GetIrqStatus")]
		public static extern UInt16 CANFD_GetIrqStatus(Byte BoardNo, out Byte IRQST);

		/// <summary>
		/// Data is passed without a length: the marshaler hands the native side a pointer to the
		/// array's first element. The caller must therefore allocate it large enough for what Dlc
		/// asks the library to read. Because of [In, Out], any changes the native side makes are
		/// visible in the array afterwards.
		/// </summary>
		[DllImport("pisocanfd_x86.dll", EntryPoint = "CANFD_SendCANMsg")]
		public static extern UInt16 CANFD_SendCANMsg(Byte BoardNo, Byte Port, Byte Mode, UInt32 Id, Byte Type, Byte Dlc, [In, Out] Byte[] Data);

		/// <summary>
		/// Same buffer rule as sending: the caller allocates Data before the call, and the native
		/// side writes the received payload into it. The timestamp arrives as two separate 32-bit
		/// out values.
		/// </summary>
		[DllImport("pisocanfd_x86.dll", EntryPoint = "CANFD_RecvCANMsg")]
		public static extern UInt16 CANFD_RecvCANMsg(Byte BoardNo, Byte Port, out Byte Mode, out UInt32 Id, out Byte Type, out Byte Dlc, [In, Out] Byte[] Data, out UInt32 H_MsgTimeStamps, out UInt32 L_MsgTimeStamps);

		[DllImport("pisocanfd_x86.dll", EntryPoint = "CANFD_RecvCANMsgCnt")]
		public static extern UInt16 CANFD_RecvCANMsgCnt(Byte BoardNo, Byte Port, out UInt16 MsgCnt);

		[DllImport("pisocanfd_x86.dll", EntryPoint = "CANFD_TrigTestFPGAFunc")]
		public static extern UInt16 CANFD_TrigTestFPGAFunc(Byte BoardNo);

		[DllImport("pisocanfd_x86.dll", EntryPoint = "CANFD_TrigTestFPGAFunc2")]
		public static extern UInt16 CANFD_TrigTestFPGAFunc2(Byte BoardNo);
	}
}
