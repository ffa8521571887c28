/* A stand-in for the ICP DAS PISO-CAN FD card and its driver, pisocanfd_x86.dll, which this machine lacks:
	two cards of two ports each, the two ports of one card on one CAN bus. */
#include <string.h>
#include <time.h>

typedef unsigned char BYTE;
typedef unsigned short WORD;
typedef unsigned int DWORD;

enum { OK, ERR_BOARD_NO, ERR_NOT_ACTIVE, ERR_PORT, ERR_NO_MSG };
enum { BOARDS = 2, PORTS = 2, QUEUE = 256 };

struct frame
{
	BYTE mode, type, dlc, data[64];
	DWORD id;
	unsigned long long time;
};

struct port
{
	DWORD rate[2], acceptance, mask;
	WORD sp[2], head, count;
	BYTE opmode, isocrc, fifo, format, started, tec;
	struct frame q[QUEUE];
};

static struct card
{
	BYTE active, irq;
	struct port p[PORTS];
} card[BOARDS];

static const BYTE length[16] = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 12, 16, 20, 24, 32, 48, 64 };

#define BOARD if (b >= BOARDS) return ERR_BOARD_NO;
#define CARD BOARD if (!card[b].active) return ERR_NOT_ACTIVE; struct card *c = &card[b];
#define PORT CARD if (p >= PORTS) return ERR_PORT; struct port *port = &c->p[p];

WORD CANFD_GetDllVersion(WORD *v)
{
	*v = 0x100;
	return OK;
}

WORD CANFD_TotalBoard(BYTE *n)
{
	*n = BOARDS;
	return OK;
}

WORD CANFD_GetBoardInf(BYTE b, WORD *vid, WORD *did, WORD *svid, WORD *sdid, WORD *saux, WORD *irq, BYTE *id, BYTE *sw)
{
	BOARD
	*vid = *did = *svid = *sdid = *saux = *irq = 0;
	*id = *sw = b;
	return OK;
}

#define CARD_VALUE(name, value) WORD name(BYTE b, BYTE *v) { CARD *v = value; return OK; }
CARD_VALUE(CANFD_GetCardBoardSwitchNo, b)
CARD_VALUE(CANFD_GetCardBoardID, b)
CARD_VALUE(CANFD_GetCardPortNum, PORTS)
CARD_VALUE(CANFD_GetCardFPGAFWVer, 1)

WORD CANFD_ActiveBoard(BYTE b)
{
	BOARD
	card[b].active = 1;
	return OK;
}

WORD CANFD_BoardIsActive(BYTE b, BYTE *a)
{
	BOARD
	*a = card[b].active;
	return OK;
}

WORD CANFD_CloseBoard(BYTE b)
{
	CARD
	memset(c, 0, sizeof *c);
	return OK;
}

WORD CANFD_Reset(BYTE b, BYTE p)
{
	PORT
	port->started = port->count = port->tec = 0;
	return OK;
}

WORD CANFD_Init(BYTE b, BYTE p)
{
	PORT
	port->started = 1;
	return OK;
}

WORD CANFD_SetBitRate(BYTE b, BYTE p, DWORD n, DWORD d)
{
	PORT
	port->rate[0] = n;
	port->rate[1] = d;
	return OK;
}

WORD CANFD_SetBitRateWithSP(BYTE b, BYTE p, DWORD n, DWORD d, WORD nsp, WORD dsp)
{
	PORT
	CANFD_SetBitRate(b, p, n, d);
	port->sp[0] = nsp;
	port->sp[1] = dsp;
	return OK;
}

WORD CANFD_GetBitRate(BYTE b, BYTE p, DWORD *n, DWORD *d)
{
	PORT
	*n = port->rate[0];
	*d = port->rate[1];
	return OK;
}

WORD CANFD_GetBitRateWithSP(BYTE b, BYTE p, DWORD *n, DWORD *d, WORD *nsp, WORD *dsp)
{
	PORT
	CANFD_GetBitRate(b, p, n, d);
	*nsp = port->sp[0];
	*dsp = port->sp[1];
	return OK;
}

WORD CANFD_SetFilterAllPass(BYTE b, BYTE p)
{
	PORT
	port->acceptance = port->mask = 0;
	return OK;
}

WORD CANFD_SetFilterFormat(BYTE b, BYTE p, BYTE f)
{
	PORT
	port->format = f;
	return OK;
}

WORD CANFD_SetFilter(BYTE b, BYTE p, BYTE f, DWORD acceptance, DWORD mask)
{
	PORT
	port->format = f;
	port->acceptance = acceptance;
	port->mask = mask;
	return OK;
}

#define OPTION(name, field) \
	WORD CANFD_Set##name(BYTE b, BYTE p, BYTE v) { PORT port->field = v; return OK; } \
	WORD CANFD_Get##name(BYTE b, BYTE p, BYTE *v) { PORT *v = port->field; return OK; }
OPTION(OPMode, opmode)
OPTION(ISOCRCEn, isocrc)
OPTION(FIFOStatus, fifo)

WORD CANFD_GetCANStatus(BYTE b, BYTE p, WORD *status, BYTE *tec, BYTE *rec)
{
	PORT
	*status = *rec = 0;
	*tec = port->tec;
	return OK;
}

WORD CANFD_GetBUSDiagnostic(BYTE b, BYTE p, DWORD *d0, DWORD *d1)
{
	PORT
	*d0 = *d1 = 0;
	return OK;
}

WORD CANFD_InstallIrq(BYTE b)
{
	CARD
	c->irq = 1;
	return OK;
}

WORD CANFD_RemoveIrq(BYTE b)
{
	CARD
	c->irq = 0;
	return OK;
}

WORD CANFD_GetIrqStatus(BYTE b, BYTE *st)
{
	CARD
	*st = 0;
	for (int i = 0; i < PORTS; i++)
		if (c->irq && c->p[i].count)
			*st |= 1 << i;
	return OK;
}

WORD CANFD_SendCANMsg(BYTE b, BYTE p, BYTE mode, DWORD id, BYTE type, BYTE dlc, BYTE *data)
{
	PORT
	struct timespec t;
	clock_gettime(CLOCK_MONOTONIC, &t);
	struct frame f = { mode, type, dlc, { 0 }, id, t.tv_sec * 1000000ULL + t.tv_nsec / 1000 };
	memcpy(f.data, data, length[dlc & 15]);
	int acked = 0;
	for (struct port *r = c->p; r < c->p + PORTS; r++)
	{
		if (r == port || !r->started)
			continue;
		acked = 1;
		if ((id & r->mask) == (r->acceptance & r->mask) && r->count < QUEUE)
			r->q[(r->head + r->count++) % QUEUE] = f;
	}
	if (!acked)
		port->tec += 8;
	return OK;
}

WORD CANFD_RecvCANMsgCnt(BYTE b, BYTE p, WORD *n)
{
	PORT
	*n = port->count;
	return OK;
}

WORD CANFD_RecvCANMsg(BYTE b, BYTE p, BYTE *mode, DWORD *id, BYTE *type, BYTE *dlc, BYTE *data, DWORD *high, DWORD *low)
{
	PORT
	if (!port->count)
		return ERR_NO_MSG;
	struct frame *f = &port->q[port->head];
	port->head = (port->head + 1) % QUEUE;
	port->count--;
	*mode = f->mode;
	*id = f->id;
	*type = f->type;
	*dlc = f->dlc;
	memcpy(data, f->data, length[f->dlc & 15]);
	*high = f->time >> 32;
	*low = f->time;
	return OK;
}

WORD CANFD_TrigTestFPGAFunc(BYTE b)
{
	CARD
	return OK;
}

WORD CANFD_TrigTestFPGAFunc2(BYTE b)
{
	CARD
	return OK;
}
