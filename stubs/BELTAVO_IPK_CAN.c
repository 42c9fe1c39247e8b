/* Stand-in for the vendor's driver BELTAVO_IPK_CAN.dll and its USB-CAN adapter: a loopback bus.
   Returns 0 ok, 1 not connected, 2 bad argument, 3 no frame. */
#include <pthread.h>
#include <stdint.h>
#include <unistd.h>

typedef struct { uint16_t num; uint32_t id, mid; uint16_t rtr, ide, act; } can_filter_t;
typedef struct { uint16_t ide; uint32_t id; uint16_t dlc; uint8_t data[8]; uint16_t rtr; } can_msg_t;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static can_msg_t tx[64], rx[64];
static can_filter_t filter;
static unsigned ntx, nrx, head, on, err;

#define LOCKED(...) pthread_mutex_lock(&lock); __VA_ARGS__ pthread_mutex_unlock(&lock);
#define CALL(...) { int r = 1; LOCKED(if (on) { r = 0; __VA_ARGS__ } err = r;) return r; }

void CAN_Get_DLL_Version(int *major, int *minor) { *major = 1; *minor = 0; }
int CAN_Connect(int port) { int r = 2; LOCKED(if (port > 0) on = 1, r = ntx = nrx = filter.act = 0; err = r;) return r; }
void CAN_Disconnect(void) { LOCKED(on = 0;) }
int CAN_ReadFWVersion(uint8_t *ver) CALL(*ver = 1;)
int CAN_SetCANSpeed(int speed) CALL(if ((unsigned)speed > 16) r = 2;)
int CAN_SetCANFilter(can_filter_t *f) CALL(filter = *f;)
int CAN_SetCANSendMessage(can_msg_t *m) CALL(if (m->dlc > 8 || ntx == 64) r = 2; else tx[ntx++] = *m;)
int CAN_SetCANStopTransmit(void) CALL(ntx = 0;)
int CAN_SetCANClearReceiveFIFO(void) CALL(nrx = 0;)
int CAN_Receive(can_msg_t *m) CALL(
    for (can_msg_t *t = tx; t < tx + ntx; t++)
        if (nrx < 64 && (!filter.act || (t->ide == filter.ide && !((t->id ^ filter.id) & filter.mid))))
            rx[(head + nrx++) % 64] = *t;
    ntx = 0;
    if (!nrx) r = 3;
    else *m = rx[head++ % 64], nrx--;)

int CAN_Receive_Wait(can_msg_t *m, uint64_t ms)
{
    int r;
    while ((r = CAN_Receive(m)) == 3 && ms--)
        usleep(1000);
    return r;
}
int CAN_Receive_Block(can_msg_t *m) { return CAN_Receive_Wait(m, UINT64_MAX); }
int CAN_GetCANErrorCode(uint8_t *code) { LOCKED(*code = err;) return 0; }
