/*
 * Stand-in for an RP1210 adapter and its vendor driver: a loopback adapter, the driver of the
 * vendor "loopback", built as <Windows folder>/System32/loopback.dll. A message a client sends
 * comes back, in the RP1210 receive layout, to every client connected on that device and
 * protocol, the sender included unless its echo is off, and no client whose receive is off; the
 * bus statistics count them.
 */
#include <stdint.h>
#include <string.h>
#include <strings.h>
#include <time.h>

#define ERR_INVALID_CLIENT_ID 129
#define ERR_CLIENT_AREA_FULL 131
#define ERR_INVALID_DEVICE 134
#define ERR_INVALID_PROTOCOL 136
#define ERR_MESSAGE_TOO_LONG 141
#define ERR_COMMAND_NOT_SUPPORTED 143
#define ERR_CODE_NOT_FOUND 154
#define ERR_MESSAGE_NOT_SENT 159

#define GET_BUS_STATS 0x10000
#define CLEAR_BUS_STATS 0x10001
#define CAN_TX_OK 0x0D
#define CAN_RX_OK 0x0E

#define ECHO_TRANSMITTED_MESSAGES 16
#define SET_MESSAGE_RECEIVE 18

#define MAX_CLIENTS 16
#define MAX_WAITING 64
#define MAX_MESSAGE 1796

/* A received message: the 4-byte timestamp, then the message. */
struct Message
{
    short length;
    unsigned char bytes[4 + MAX_MESSAGE];
};

/* A connected client and the messages waiting for it, oldest at first. */
struct Client
{
    int connected;
    short device;
    int j1939;
    int echo;
    int receiving;
    int first;
    int waiting;
    struct Message messages[MAX_WAITING];
};

/* One entry of the list that RP1210_Ioctl's GET_BUS_STATS fills. */
struct Config
{
    uint32_t parameter;
    uint32_t value;
};

/* The list handed to RP1210_Ioctl. */
struct ConfigList
{
    uint32_t count;
    struct Config *configs;
};

static struct Client clients[MAX_CLIENTS];
static uint32_t messagesSent;
static uint32_t messagesDelivered;
static struct timespec started;

/* Notes when the driver was loaded, the start of its timestamps. */
__attribute__((constructor)) static void Loaded(void)
{
    clock_gettime(CLOCK_MONOTONIC, &started);
}

/* Returns the client of an id, or NULL when no client is connected under it. */
static struct Client *FindClient(short nClientID)
{
    if (nClientID < 0 || nClientID >= MAX_CLIENTS || !clients[nClientID].connected)
    {
        return NULL;
    }

    return &clients[nClientID];
}

/* Connects a client to device 1 (J1939 or J1708) or device 2 (J1939); returns its id. */
short RP1210_ClientConnect(unsigned int hwndClient, short nDeviceID, const char *fpchProtocol, int lTxBufferSize, int lRcvBufferSize, short nIsAppPacketizingIncomingMsgs)
{
    size_t length = strcspn(fpchProtocol, ":");
    int j1939 = length == 5 && strncasecmp(fpchProtocol, "J1939", 5) == 0;
    int j1708 = length == 5 && strncasecmp(fpchProtocol, "J1708", 5) == 0;
    short id;

    if (nDeviceID != 1 && nDeviceID != 2)
    {
        return ERR_INVALID_DEVICE;
    }

    if (!j1939 && !(j1708 && nDeviceID == 1))
    {
        return ERR_INVALID_PROTOCOL;
    }

    for (id = 0; id < MAX_CLIENTS; id++)
    {
        if (!clients[id].connected)
        {
            memset(&clients[id], 0, sizeof(clients[id]));
            clients[id].connected = 1;
            clients[id].device = nDeviceID;
            clients[id].j1939 = j1939;
            clients[id].echo = 1;
            clients[id].receiving = 1;
            return id;
        }
    }

    return ERR_CLIENT_AREA_FULL;
}

/* Disconnects a client. */
short RP1210_ClientDisconnect(short nClientID)
{
    struct Client *client = FindClient(nClientID);

    if (client == NULL)
    {
        return ERR_INVALID_CLIENT_ID;
    }

    client->connected = 0;
    return 0;
}

/*
 * Delivers a message to every client on the sender's device and protocol: the timestamp in
 * milliseconds, then for J1939 the bytes as sent and for J1708 the bytes after the priority.
 */
short RP1210_SendMessage(short nClientID, const unsigned char *fpchClientMessage, short nMessageSize, short nNotifyStatusOnTx, short nBlockOnSend)
{
    struct Client *sender = FindClient(nClientID);
    struct timespec now;
    uint32_t milliseconds;
    int skipped;
    int i;

    if (sender == NULL)
    {
        return ERR_INVALID_CLIENT_ID;
    }

    /* J1939: PGN(3), priority, source and destination; J1708: priority and MID. */
    skipped = sender->j1939 ? 0 : 1;
    if (nMessageSize < (sender->j1939 ? 6 : 2) || nMessageSize - skipped > MAX_MESSAGE)
    {
        return ERR_MESSAGE_NOT_SENT;
    }

    clock_gettime(CLOCK_MONOTONIC, &now);
    milliseconds = (uint32_t)((now.tv_sec - started.tv_sec) * 1000 + (now.tv_nsec - started.tv_nsec) / 1000000);
    messagesSent++;

    for (i = 0; i < MAX_CLIENTS; i++)
    {
        struct Client *client = &clients[i];
        struct Message *message;

        if (!client->connected || client->device != sender->device || client->j1939 != sender->j1939 || client->waiting == MAX_WAITING
            || !client->receiving || (client == sender && !client->echo))
        {
            continue;
        }

        message = &client->messages[(client->first + client->waiting++) % MAX_WAITING];
        message->bytes[0] = (unsigned char)(milliseconds >> 24);
        message->bytes[1] = (unsigned char)(milliseconds >> 16);
        message->bytes[2] = (unsigned char)(milliseconds >> 8);
        message->bytes[3] = (unsigned char)milliseconds;
        memcpy(message->bytes + 4, fpchClientMessage + skipped, nMessageSize - skipped);
        message->length = (short)(4 + nMessageSize - skipped);
        messagesDelivered++;
    }

    return 0;
}

/* Copies the oldest waiting message and returns its length; 0 when none waits. */
short RP1210_ReadMessage(short nClientID, unsigned char *fpchAPIMessage, short nBufferSize, short nBlockOnRead)
{
    struct Client *client = FindClient(nClientID);
    struct Message *message;

    if (client == NULL)
    {
        return -ERR_INVALID_CLIENT_ID;
    }

    if (client->waiting == 0)
    {
        return 0;
    }

    message = &client->messages[client->first];
    if (message->length > nBufferSize)
    {
        return -ERR_MESSAGE_TOO_LONG;
    }

    memcpy(fpchAPIMessage, message->bytes, message->length);
    client->first = (client->first + 1) % MAX_WAITING;
    client->waiting--;
    return message->length;
}

/*
 * Accepts every command of a connected client; echo of transmitted messages and message receive
 * take their first byte, 1 on and 0 off.
 */
short RP1210_SendCommand(short nCommandNumber, short nClientID, unsigned char *fpchClientCommand, short nMessageSize)
{
    struct Client *client = FindClient(nClientID);

    if (client == NULL)
    {
        return ERR_INVALID_CLIENT_ID;
    }

    if (nCommandNumber == ECHO_TRANSMITTED_MESSAGES && nMessageSize > 0)
    {
        client->echo = fpchClientCommand[0];
    }
    else if (nCommandNumber == SET_MESSAGE_RECEIVE && nMessageSize > 0)
    {
        client->receiving = fpchClientCommand[0];
    }

    return 0;
}

/* Gives the driver's and the RP1210 API's major and minor versions. */
short RP1210_ReadVersion(char *fpchDLLMajorVersion, char *fpchDLLMinorVersion, char *fpchAPIMajorVersion, char *fpchAPIMinorVersion)
{
    strcpy(fpchDLLMajorVersion, "1");
    strcpy(fpchDLLMinorVersion, "0");
    strcpy(fpchAPIMajorVersion, "3");
    strcpy(fpchAPIMinorVersion, "0");
    return 0;
}

/* Gives the API, driver and firmware versions for a connected client. */
short RP1210_ReadDetailedVersion(short nClientID, char *fpchAPIVersionInfo, char *fpchDLLVersionInfo, char *fpchFWVersionInfo)
{
    if (FindClient(nClientID) == NULL)
    {
        return ERR_INVALID_CLIENT_ID;
    }

    strcpy(fpchAPIVersionInfo, "3.0");
    strcpy(fpchDLLVersionInfo, "1.0");
    strcpy(fpchFWVersionInfo, "loopback");
    return 0;
}

/* Describes each code this driver returns; ERR_CODE_NOT_FOUND for others. */
short RP1210_GetErrorMsg(short nErrorCode, char *fpchDescription)
{
    const char *description;

    switch (nErrorCode)
    {
        case ERR_INVALID_CLIENT_ID: description = "No client is connected under this id"; break;
        case ERR_CLIENT_AREA_FULL: description = "All client connections are in use"; break;
        case ERR_INVALID_DEVICE: description = "The adapter has no such device"; break;
        case ERR_INVALID_PROTOCOL: description = "The device does not support this protocol"; break;
        case ERR_MESSAGE_TOO_LONG: description = "The message does not fit the buffer"; break;
        case ERR_COMMAND_NOT_SUPPORTED: description = "The command is not supported"; break;
        case ERR_MESSAGE_NOT_SENT: description = "The message is too short or too long to send"; break;
        default: return ERR_CODE_NOT_FOUND;
    }

    strcpy(fpchDescription, description);
    return 0;
}

/*
 * Fills up to 12 status bytes for the client's device: byte 0 bit 0 the adapter is present,
 * byte 1 its clients; bytes 4 and 5 the J1939 protocol active and its clients; bytes 8 and 9 the
 * same for J1708. Returns the count filled.
 */
short RP1210_GetHardwareStatus(short nClientID, unsigned char *fpchClientInfo, short nInfoSize, short nBlockOnRequest)
{
    struct Client *client = FindClient(nClientID);
    unsigned char status[12] = { 1 };
    short count = nInfoSize < 12 ? nInfoSize : 12;
    int i;

    if (client == NULL)
    {
        return ERR_INVALID_CLIENT_ID;
    }

    for (i = 0; i < MAX_CLIENTS; i++)
    {
        if (clients[i].connected && clients[i].device == client->device)
        {
            status[1]++;
            status[clients[i].j1939 ? 4 : 8] = 1;
            status[clients[i].j1939 ? 5 : 9]++;
        }
    }

    memcpy(fpchClientInfo, status, count < 0 ? 0 : count);
    return count;
}

/* GET_BUS_STATS fills the value of each requested parameter; CLEAR_BUS_STATS zeroes them. */
short RP1210_Ioctl(short nClientID, uint32_t nIoctlID, void *pInput, void *pOutput)
{
    struct ConfigList *list = pInput;
    uint32_t i;

    if (FindClient(nClientID) == NULL)
    {
        return ERR_INVALID_CLIENT_ID;
    }

    if (nIoctlID == CLEAR_BUS_STATS)
    {
        messagesSent = 0;
        messagesDelivered = 0;
        return 0;
    }

    if (nIoctlID != GET_BUS_STATS)
    {
        return ERR_COMMAND_NOT_SUPPORTED;
    }

    for (i = 0; i < list->count; i++)
    {
        uint32_t parameter = list->configs[i].parameter;
        list->configs[i].value = parameter == CAN_TX_OK ? messagesSent : parameter == CAN_RX_OK ? messagesDelivered : 0;
    }

    return 0;
}
