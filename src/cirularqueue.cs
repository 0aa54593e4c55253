using System;

// A byte ring: the socket's read callback adds while the game's thread takes, so every member
// holds the one lock.
public class cirularqueue
{
    private byte[] buff;
    private int head;   // ring index of the oldest byte
    private int used;   // bytes queued
    private object locker = new object();

    public cirularqueue(int size)
    {
        buff = new byte[size];
    }

    // Returns the ring index where the chunk starts, or -1 when it does not fit.
    public int Add2Queue(byte[] data, int offset, int count)
    {
        lock (locker)
        {
            if (count > buff.Length - used)
            {
                return -1;
            }
            int start = (head + used) % buff.Length;
            int first = Math.Min(count, buff.Length - start);
            Array.Copy(data, offset, buff, start, first);
            Array.Copy(data, offset + first, buff, 0, count - first);
            used += count;
            return start;
        }
    }

    public bool PreGetQueueDate(byte[] dest, int count)
    {
        lock (locker)
        {
            if (count > used)
            {
                return false;
            }
            int first = Math.Min(count, buff.Length - head);
            Array.Copy(buff, head, dest, 0, first);
            Array.Copy(buff, 0, dest, first, count - first);
            return true;
        }
    }

    public bool GetQueueDate(byte[] dest, int count)
    {
        lock (locker)
        {
            if (!PreGetQueueDate(dest, count))
            {
                return false;
            }
            head = (head + count) % buff.Length;
            used -= count;
            return true;
        }
    }

    public int GetUseDateNum()
    {
        lock (locker)
        {
            return used;
        }
    }
}
