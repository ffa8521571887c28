/* A stand-in for the ICP DAS PISO-CAN FD card and its driver, pisocanfd_x86.dll, which this machine lacks:
	two cards of two ports each, the two ports of one card on one CAN bus. */
#include <string.h>
#include <time.h>

typedef unsigned char B;
typedef unsigned short W;
typedef unsigned int D;

enum { OK, ERR_BOARD_NO, ERR_NOT_ACTIVE, ERR_PORT, ERR_NO_MSG };
enum { BOARDS = 2, PORTS = 2, QUEUE = 256 };

struct frame
{
	B mode, type, dlc, data[64];
	D id;
	unsigned long long time;
};

struct port
{
	D rate[2], acceptance, mask;
	W sp[2], head, count;
	B opmode, isocrc, fifo, format, started, tec;
	struct frame q[QUEUE];
};

static struct card
{
	B active, irq;
	struct port p[PORTS];
} card[BOARDS];

static const B length[16] = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 12, 16, 20, 24, 32, 48, 64 };

#define BOARD if (b >= BOARDS) return ERR_BOARD_NO;
#define CARD BOARD if (!card[b].active) return ERR_NOT_ACTIVE; struct card *c = &card[b];
#define PORT CARD if (p >= PORTS) return ERR_PORT; struct port *o = &c->p[p];

W CANFD_GetDllVersion(W *v)
{
	*v = 0x100;
	return OK;
}

W CANFD_TotalBoard(B *n)
{
	*n = BOARDS;
	return OK;
}

W CANFD_GetBoardInf(B b, W *vid, W *did, W *svid, W *sdid, W *saux, W *irq, B *id, B *sw)
{
	BOARD
	*vid = *did = *svid = *sdid = *saux = *irq = 0;
	*id = *sw = b;
	return OK;
}

#define CARD_VALUE(name, value) W name(B b, B *v) { CARD *v = value; return OK; }
CARD_VALUE(CANFD_GetCardBoardSwitchNo, b)
CARD_VALUE(CANFD_GetCardBoardID, b)
CARD_VALUE(CANFD_GetCardPortNum, PORTS)
CARD_VALUE(CANFD_GetCardFPGAFWVer, 1)

W CANFD_ActiveBoard(B b)
{
	BOARD
	card[b].active = 1;
	return OK;
}

W CANFD_BoardIsActive(B b, B *a)
{
	BOARD
	*a = card[b].active;
	return OK;
}

W CANFD_CloseBoard(B b)
{
	CARD
	memset(c, 0, sizeof *c);
	return OK;
}

W CANFD_Reset(B b, B p)
{
	PORT
	o->started = o->count = o->tec = 0;
	return OK;
}

W CANFD_Init(B b, B p)
{
	PORT
	o->started = 1;
	return OK;
}

W CANFD_SetBitRate(B b, B p, D n, D d)
{
	PORT
	o->rate[0] = n;
	o->rate[1] = d;
	return OK;
}

W CANFD_SetBitRateWithSP(B b, B p, D n, D d, W nsp, W dsp)
{
	PORT
	CANFD_SetBitRate(b, p, n, d);
	o->sp[0] = nsp;
	o->sp[1] = dsp;
	return OK;
}

W CANFD_GetBitRate(B b, B p, D *n, D *d)
{
	PORT
	*n = o->rate[0];
	*d = o->rate[1];
	return OK;
}

W CANFD_GetBitRateWithSP(B b, B p, D *n, D *d, W *nsp, W *dsp)
{
	PORT
	CANFD_GetBitRate(b, p, n, d);
	*nsp = o->sp[0];
	*dsp = o->sp[1];
	return OK;
}

W CANFD_SetFilterAllPass(B b, B p)
{
	PORT
	o->acceptance = o->mask = 0;
	return OK;
}

W CANFD_SetFilterFormat(B b, B p, B f)
{
	PORT
	o->format = f;
	return OK;
}

W CANFD_SetFilter(B b, B p, B f, D acceptance, D mask)
{
	PORT
	o->format = f;
	o->acceptance = acceptance;
	o->mask = mask;
	return OK;
}

#define OPTION(name, field) \
	W CANFD_Set##name(B b, B p, B v) { PORT o->field = v; return OK; } \
	W CANFD_Get##name(B b, B p, B *v) { PORT *v = o->field; return OK; }
OPTION(OPMode, opmode)
OPTION(ISOCRCEn, isocrc)
OPTION(FIFOStatus, fifo)

W CANFD_GetCANStatus(B b, B p, W *status, B *tec, B *rec)
{
	PORT
	*status = *rec = 0;
	*tec = o->tec;
	return OK;
}

W CANFD_GetBUSDiagnostic(B b, B p, D *d0, D *d1)
{
	PORT
	*d0 = *d1 = 0;
	return OK;
}

W CANFD_InstallIrq(B b)
{
	CARD
	c->irq = 1;
	return OK;
}

W CANFD_RemoveIrq(B b)
{
	CARD
	c->irq = 0;
	return OK;
}

W CANFD_GetIrqStatus(B b, B *st)
{
	CARD
	*st = 0;
	for (int i = 0; i < PORTS; i++)
		if (c->irq && c->p[i].count)
			*st |= 1 << i;
	return OK;
}

W CANFD_SendCANMsg(B b, B p, B mode, D id, B type, B dlc, B *data)
{
	PORT
	struct timespec t;
	clock_gettime(CLOCK_MONOTONIC, &t);
	struct frame f = { mode, type, dlc, { 0 }, id, t.tv_sec * 1000000ULL + t.tv_nsec / 1000 };
	memcpy(f.data, data, length[dlc & 15]);
	int acked = 0;
	for (struct port *r = c->p; r < c->p + PORTS; r++)
	{
		if (r == o || !r->started)
			continue;
		acked = 1;
		if ((id & r->mask) == (r->acceptance & r->mask) && r->count < QUEUE)
			r->q[(r->head + r->count++) % QUEUE] = f;
	}
	if (!acked)
		o->tec += 8;
	return OK;
}

W CANFD_RecvCANMsgCnt(B b, B p, W *n)
{
	PORT
	*n = o->count;
	return OK;
}

W CANFD_RecvCANMsg(B b, B p, B *mode, D *id, B *type, B *dlc, B *data, D *high, D *low)
{
	PORT
	if (!o->count)
		return ERR_NO_MSG;
	struct frame *f = &o->q[o->head];
	o->head = (o->head + 1) % QUEUE;
	o->count--;
	*mode = f->mode;
	*id = f->id;
	*type = f->type;
	*dlc = f->dlc;
	memcpy(data, f->data, length[f->dlc & 15]);
	*high = f->time >> 32;
	*low = (D)f->time;
	return OK;
}

W CANFD_TrigTestFPGAFunc(B b)
{
	CARD
	return OK;
}

W CANFD_TrigTestFPGAFunc2(B b)
{
	CARD
	return OK;
}
