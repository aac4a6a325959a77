/* Stand-in for kernel32.dll's SetThreadExecutionState (Windows), which the ribbon add-in calls while it computes results:
   keeps the thread's execution state and returns the previous one, as Windows does; ES_CONTINUOUS (0x80000000) makes it last. */
static unsigned int state = 0x80000000u;

unsigned int SetThreadExecutionState(unsigned int flags)
{
    unsigned int previous = state;
    if (flags & 0x80000000u)
        state = flags;
    return previous;
}
