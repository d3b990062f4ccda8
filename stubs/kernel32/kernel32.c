/* Stand-in for kernel32.dll as 010 DPFLite's VFClass calls it, in the Mono runs (mapped in by dllmap): a machine without the frame's kernel driver. VFClass's finalizer closes its buffer events whether or not Open found the driver; Mono's own kernel32 has no CloseHandle, and the exception on the finalizer thread ends the process. No handle was ever opened here, so, as Windows does for a handle that is not open, CloseHandle fails (0). */
int CloseHandle(int handle)
{
    (void)handle;
    return 0;
}
