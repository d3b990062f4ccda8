/* Stand-in for PLDPF.dll, the vendor library of the Brilanix USB frame (016), in the Mono runs (mapped in by dllmap): one in-memory frame that a test plugs in (PldpfFrame.cs), answering 016's calls and keeping the frames posted to it. */
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static int present, connected, width, height, key_message;
static unsigned char drive, format;
static char hardware_id[64];
static unsigned char *last_frame;
static int last_length, last_effect, frames_posted;
static char calls[4096];

static void log_call(const char *name, unsigned char letter)
{
    size_t n = strlen(calls);
    if (letter)
        snprintf(calls + n, sizeof calls - n, "%s %c;", name, letter);
    else
        snprintf(calls + n, sizeof calls - n, "%s;", name);
}

/* The hardware id arrives without a terminating zero (016 encodes the string alone), so the frame's id is compared as a prefix. Writes the drive letter of the frame found and gives the number found. */
int PLDPF_EnumDevice(const char *desc, int count, unsigned char *drives, int buffer_count)
{
    int found = 0;
    pthread_mutex_lock(&lock);
    if (present && count > 0 && buffer_count > 0 && desc != NULL
        && strncasecmp(desc, hardware_id, strlen(hardware_id)) == 0) {
        drives[0] = drive;
        if (buffer_count > 1)
            drives[1] = 0;
        found = 1;
    }
    pthread_mutex_unlock(&lock);
    return found;
}

/* 0 on success, -1 when no frame answers to the letter. key_down is the message the frame's keys come as. */
int PLDPF_Connect(unsigned char letter, int key_down)
{
    int ret = -1;
    pthread_mutex_lock(&lock);
    log_call("Connect", letter);
    if (present && letter == drive) {
        connected = 1;
        key_message = key_down;
        ret = 0;
    }
    pthread_mutex_unlock(&lock);
    return ret;
}

int PLDPF_Disconnect(unsigned char letter)
{
    int ret = -1;
    pthread_mutex_lock(&lock);
    log_call("Disconnect", letter);
    if (connected && letter == drive) {
        connected = 0;
        ret = 0;
    }
    pthread_mutex_unlock(&lock);
    return ret;
}

int PLDPF_GetDeviceInfo(unsigned char letter, int *x, int *y, unsigned char *fmt)
{
    int ret = -1;
    pthread_mutex_lock(&lock);
    if (present && letter == drive) {
        *x = width;
        *y = height;
        *fmt = format;
        ret = 0;
    }
    pthread_mutex_unlock(&lock);
    return ret;
}

/* The frame shows the picture it is given: kept as the last frame posted. */
int PLDPF_PostFrame(unsigned char letter, const unsigned char *buffer, int length, unsigned char effect)
{
    int ret = -1;
    pthread_mutex_lock(&lock);
    if (connected && letter == drive && buffer != NULL && length >= 0) {
        unsigned char *copy = malloc(length > 0 ? length : 1);
        if (copy != NULL) {
            memcpy(copy, buffer, length);
            free(last_frame);
            last_frame = copy;
            last_length = length;
            last_effect = effect;
            frames_posted++;
            ret = 0;
        }
    }
    pthread_mutex_unlock(&lock);
    return ret;
}

int PLDPF_CloseDevice(void)
{
    pthread_mutex_lock(&lock);
    log_call("CloseDevice", 0);
    pthread_mutex_unlock(&lock);
    return 0;
}

int PLDPF_SafetyRemove(unsigned char letter)
{
    pthread_mutex_lock(&lock);
    log_call("SafetyRemove", letter);
    pthread_mutex_unlock(&lock);
    return 0;
}

int PLDPF_CloseDevicePhysical(void)
{
    pthread_mutex_lock(&lock);
    log_call("CloseDevicePhysical", 0);
    pthread_mutex_unlock(&lock);
    return 0;
}

/* For the tests (PldpfFrame.cs): plug and pull the frame, the key message it was given, what was posted, the calls made. */
void PLDPF_StandIn_Plug(unsigned char letter, const char *id, int x, int y, unsigned char fmt)
{
    pthread_mutex_lock(&lock);
    present = 1;
    connected = 0;
    drive = letter;
    strncpy(hardware_id, id, sizeof hardware_id - 1);
    width = x;
    height = y;
    format = fmt;
    pthread_mutex_unlock(&lock);
}

void PLDPF_StandIn_Unplug(void)
{
    pthread_mutex_lock(&lock);
    present = 0;
    connected = 0;
    pthread_mutex_unlock(&lock);
}

int PLDPF_StandIn_KeyMessage(void)
{
    int msg;
    pthread_mutex_lock(&lock);
    msg = connected ? key_message : 0;
    pthread_mutex_unlock(&lock);
    return msg;
}

/* Copies up to capacity bytes of the last frame into buffer; gives the number of frames posted so far. */
int PLDPF_StandIn_LastFrame(unsigned char *buffer, int capacity, int *length, int *effect)
{
    int count;
    pthread_mutex_lock(&lock);
    count = frames_posted;
    *length = last_length;
    *effect = last_effect;
    if (last_frame != NULL && buffer != NULL)
        memcpy(buffer, last_frame, last_length < capacity ? last_length : capacity);
    pthread_mutex_unlock(&lock);
    return count;
}

void PLDPF_StandIn_Calls(char *buffer, int capacity)
{
    pthread_mutex_lock(&lock);
    strncpy(buffer, calls, capacity - 1);
    buffer[capacity - 1] = 0;
    pthread_mutex_unlock(&lock);
}

void PLDPF_StandIn_Reset(void)
{
    pthread_mutex_lock(&lock);
    present = connected = key_message = 0;
    free(last_frame);
    last_frame = NULL;
    last_length = last_effect = frames_posted = 0;
    calls[0] = 0;
    pthread_mutex_unlock(&lock);
}
