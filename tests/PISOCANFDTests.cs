/*
 * Hardware tests expecting two cards, where port 0 of card 0 sends and port 1 receives. xUnit
 * builds a new instance for each test, so the constructor opens card 0 and initializes both ports
 * before every test, and Dispose closes the card after it.
 */
using System;
using Xunit;
using static pisocanfd_net.PISOCANFD;

public class PISOCANFDTests : IDisposable
{
	public PISOCANFDTests()
	{
		CANFD_ActiveBoard(0);
		CANFD_Init(0, 0);
		CANFD_Init(0, 1);
	}

	public void Dispose()
	{
		CANFD_CloseBoard(0);
	}

	[Fact]
	public void IdentifiesDriverAndCards()
	{
		CANFD_GetDllVersion(out _);
		CANFD_TotalBoard(out Byte Total);
		CANFD_GetBoardInf(1, out _, out _, out _, out _, out _, out _, out Byte BoardID, out Byte SwitchNo);
		CANFD_GetCardBoardSwitchNo(0, out Byte SwitchNo0);
		CANFD_GetCardBoardID(0, out Byte BoardID0);
		CANFD_GetCardPortNum(0, out Byte PortNum);
		// Expects two cards, card 1 with board ID 1 and switch 1, and card 0 with switch 0, board
		// ID 0 and two ports; index 2 is past the last card, so its query must fail.
		Assert.Equal(new[] { 2, 1, 1, 0, 0, 2 }, new int[] { Total, BoardID, SwitchNo, SwitchNo0, BoardID0, PortNum });
		CANFD_GetCardFPGAFWVer(0, out _);
		Assert.NotEqual(0, CANFD_GetBoardInf(2, out _, out _, out _, out _, out _, out _, out _, out _));
	}

	[Fact]
	public void OpensAndClosesCard()
	{
		CANFD_BoardIsActive(0, out Byte IsActive);
		Assert.Equal(1, IsActive);
		CANFD_CloseBoard(0);
		CANFD_BoardIsActive(0, out IsActive);
		Assert.Equal(0, IsActive);
		// With the card closed, port init must fail; Dispose then closes the card again.
		Assert.NotEqual(0, CANFD_Init(0, 0));
	}

	[Fact]
	public void SetsBitRates()
	{
		CANFD_SetBitRate(0, 0, 500000, 2000000);
		CANFD_GetBitRate(0, 0, out UInt32 Normal, out UInt32 Data);
		CANFD_SetBitRateWithSP(0, 1, 250000, 1000000, 875, 750);
		CANFD_GetBitRateWithSP(0, 1, out UInt32 Normal1, out UInt32 Data1, out UInt16 NormalSP, out UInt16 DataSP);
		Assert.Equal(new[] { 500000u, 2000000u, 250000u, 1000000u, 875u, 750u }, new[] { Normal, Data, Normal1, Data1, NormalSP, DataSP });
	}

	[Fact]
	public void SetsPortOptions()
	{
		CANFD_SetOPMode(0, 1, 1);
		CANFD_SetISOCRCEn(0, 1, 1);
		CANFD_SetFIFOStatus(0, 1, 1);
		CANFD_GetOPMode(0, 1, out Byte OPMode);
		CANFD_GetISOCRCEn(0, 1, out Byte ISOCRCEn);
		CANFD_GetFIFOStatus(0, 1, out Byte FIFOState);
		Assert.Equal(new int[] { 1, 1, 1 }, new int[] { OPMode, ISOCRCEn, FIFOState });
	}

	[Fact]
	public void FiltersReceivedFrames()
	{
		CANFD_SetFilterFormat(0, 1, 0);
		// Under mask 0x700, 0x123 gives 0x100 and matches, while 0x200 gives 0x200 and is dropped,
		// so the expected count of 2 is 0x123 plus the 0x200 sent after all-pass.
		CANFD_SetFilter(0, 1, 0, 0x100, 0x700);
		CANFD_SendCANMsg(0, 0, 0, 0x200, 0, 0, null);
		CANFD_SendCANMsg(0, 0, 0, 0x123, 0, 0, null);
		CANFD_SetFilterAllPass(0, 1);
		CANFD_SendCANMsg(0, 0, 0, 0x200, 0, 0, null);
		CANFD_RecvCANMsgCnt(0, 1, out UInt16 MsgCnt);
		CANFD_RecvCANMsg(0, 1, out _, out UInt32 Id, out _, out _, new Byte[64], out _, out _);
		Assert.Equal(new UInt32[] { 2, 0x123 }, new UInt32[] { MsgCnt, Id });
	}

	[Fact]
	public void SendsAndReceivesFrames()
	{
		Byte[] Data = new Byte[64];
		new Random(1).NextBytes(Data);
		// Under CAN FD, DLC 8 carries 8 bytes and DLC 13 carries 32, so only that many bytes are
		// compared; the seeded Random keeps the payload repeatable.
		foreach (var (Dlc, Length) in new[] { ((Byte)8, 8), ((Byte)13, 32) })
		{
			Assert.Equal(0, CANFD_SendCANMsg(0, 0, 0, 0x1ABCDE, 1, Dlc, Data));
			Byte[] Got = new Byte[64];
			CANFD_RecvCANMsg(0, 1, out _, out UInt32 Id, out _, out Byte GotDlc, Got, out _, out _);
			Assert.Equal(new UInt32[] { 0x1ABCDE, Dlc }, new UInt32[] { Id, GotDlc });
			Assert.Equal(Data[..Length], Got[..Length]);
		}
		// Both frames were already read, so a third receive on the empty port must fail.
		Assert.NotEqual(0, CANFD_RecvCANMsg(0, 1, out _, out _, out _, out _, new Byte[64], out _, out _));
	}

	[Fact]
	public void UnacknowledgedFrameRaisesTxErrors()
	{
		// Resetting port 1 leaves no node to acknowledge, so the frame fails and the test expects
		// one transmit error step of 8.
		CANFD_Reset(0, 1);
		CANFD_SendCANMsg(0, 0, 0, 0x123, 0, 0, null);
		CANFD_GetCANStatus(0, 0, out _, out Byte TxErrorCount, out _);
		Assert.Equal(8, TxErrorCount);
		Assert.Equal(0, CANFD_GetBUSDiagnostic(0, 0, out _, out _));
	}

	[Fact]
	public void IrqStatusShowsWaitingPort()
	{
		CANFD_InstallIrq(0);
		CANFD_SendCANMsg(0, 0, 0, 0x123, 0, 0, null);
		CANFD_GetIrqStatus(0, out Byte IRQST);
		// 2 is bit 1, which matches port 1, where the sent frame waits.
		Assert.Equal(2, IRQST);
		CANFD_RemoveIrq(0);
		CANFD_GetIrqStatus(0, out IRQST);
		Assert.Equal(0, IRQST);
	}

	[Fact]
	public void FPGATestsSucceed()
	{
		Assert.Equal(0, CANFD_TrigTestFPGAFunc(0));
		Assert.Equal(0, CANFD_TrigTestFPGAFunc2(0));
	}
}
