namespace Windows10Privacy.Helper;

using System.Collections.Generic;
using System.Threading;

/// <summary>
/// Keeps the threads that the app starts.
/// </summary>
public class ThreadList {
    private readonly List<Thread> threads = new();

    public void addThreadAndStart(Thread thread) {
        lock (this.threads) {
            this.threads.Add(thread);
        }
        thread.Start();
    }
}
