using System;

// One message of the game's protocol: a head of MessageHeadSize bytes (MessageSize, then
// MessageOrder, each as 2 bytes, low byte first) followed by MessageSize bytes of MessageValue.
public class MessageDate
{
    public static int MessageHeadSize = 4;
    public int MessageSize;
    public ushort MessageOrder;
    public byte[] MessageValue;

    public void MessageHead2Byte(byte[] buff)
    {
        buff[0] = (byte)(MessageSize & 0xff);
        buff[1] = (byte)((MessageSize >> 8) & 0xff);
        buff[2] = (byte)(MessageOrder & 0xff);
        buff[3] = (byte)((MessageOrder >> 8) & 0xff);
    }

    public bool byte2MessageHead(byte[] head)
    {
        if (head.Length < MessageHeadSize)
        {
            return false;
        }
        MessageSize = head[0] | (head[1] << 8);
        MessageOrder = (ushort)(head[2] | (head[3] << 8));
        return true;
    }

    // Masks the payload in place with its order; the same call again restores it.
    public void EncryptMsg(MessageDate msg)
    {
        for (int i = 0; i < msg.MessageSize; i++)
        {
            msg.MessageValue[i] = (byte)(msg.MessageValue[i] ^ (msg.MessageOrder + i) % 255);
        }
    }
}
