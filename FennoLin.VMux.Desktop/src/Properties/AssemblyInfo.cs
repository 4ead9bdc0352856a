using System.Runtime.InteropServices;

// The Guid names the mutex with which AppInfo.AlreadyRunning keeps a second copy from starting.
[assembly: Guid("ac99e8ce-c039-4abc-b919-0b72264f0abc")]
