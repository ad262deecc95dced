/*
 * Sends a stored channel number to a device one digit at a time through the shared Control sender,
 * either as a switch command or as an infrared key code. Any exception, such as a non-digit
 * character or a null ChannelNumber, stops the loop silently, and digits already sent stay sent.
 */
using Newtonsoft.Json;
using System;

namespace Shared
{
    [Serializable]
    public class InfraredCustomChannel
    {
        public string ChannelName;
        public string ChannelNumber;
        public string ChannelIconPath;
        public byte loopID;
        public byte port;
        public string BackgroundImagePath = "TV/TV3_4.png";
        public void Send(byte subnetID, byte deviceID, InfraredType infraredType, bool isUV)
        {
            try
            {
                for (int i = 0; i < ChannelNumber.Length; i++)
                {
                    if (isUV)
                    {
                        // On the UV path each digit becomes the first data byte followed by 0xff,
                        // so "25" sends two packets carrying 2, then 5.
                        byte data = Convert.ToByte(ChannelNumber.Substring(i, 1));
                        Control.ControlBytesSend(Command.SetCommonSwitch, subnetID, deviceID, new byte[] { data, 0xff }, SendCount.Three);
                    }
                    else
                    {
                        int number = Convert.ToInt32(ChannelNumber.Substring(i, 1));
                        // Random.Next(0, 255) excludes 255, so the last data byte of each packet
                        // is a fresh value in 0–254.
                        var randomNumber = new Random().Next(0, 255);
                        // The key code is the digit plus 7: digit 0 gives 7 and digit 9 gives 16.
                        var numberByte = Convert.ToByte(number + 7);
                        if (infraredType == InfraredType.STB)
                        {
                            numberByte = Convert.ToByte(number + 7);
                        }
                        Control.ControlBytesSend(Command.InfraredControl, subnetID, deviceID, new byte[] { port, loopID, numberByte, 0x00, 0x00, (byte)randomNumber }, SendCount.Three);
                    }
                }
            }
            catch
            {
            }
        }
    }
}
