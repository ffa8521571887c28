/*
 * Lists each installed card, then opens card 0. It sets ports 0 and 1 to 500 kbit/s arbitration
 * and 2 Mbit/s data rates, sends one frame from port 0 and prints what port 1 receives.
 */
#:project ../src/pisocanfd_net.csproj
using System;
using static pisocanfd_net.PISOCANFD;

CANFD_GetDllVersion(out UInt16 ver);
CANFD_TotalBoard(out Byte total);
Console.WriteLine($"driver {ver:X4}, {total} cards");
for (Byte b = 0; b < total; b++)
{
	CANFD_GetBoardInf(b, out UInt16 vid, out UInt16 did, out _, out _, out _, out UInt16 irq, out Byte id, out Byte sw);
	Console.WriteLine($"card {b}: VID {vid:X4} DID {did:X4} IRQ {irq} ID {id} switch {sw}");
}
CANFD_ActiveBoard(0);
for (Byte p = 0; p < 2; p++)
{
	CANFD_SetBitRate(0, p, 500000, 2000000);
	CANFD_Init(0, p);
}
Byte[] data = new Byte[64];
for (int i = 0; i < 12; i++)
	data[i] = (Byte)i;
// DLC 9 encodes a 12-byte CAN FD payload, so only the first 12 bytes are filled and printed.
CANFD_SendCANMsg(0, 0, 0, 0x123, 1, 9, data);
CANFD_RecvCANMsg(0, 1, out _, out UInt32 rid, out _, out Byte dlc, data, out _, out UInt32 time);
Console.WriteLine($"port 1 received id {rid:X} dlc {dlc}: {BitConverter.ToString(data, 0, 12)} at {time} us");
CANFD_CloseBoard(0);
