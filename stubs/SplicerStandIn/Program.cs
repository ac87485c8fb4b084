/*
 * Stand-in for the splicer devices that the program drives: it reads a dev_list.xml and, for
 * each device, listens on its Ip:Port (loopback addresses only) and answers the device protocol
 * from that device's own state, starting from the DEVICE_STATUS in its Status attribute (0, 2, 4
 * or 6: 2 and 4 ask for a chip and an FPGA update). A device whose entry names a decoder card
 * (UsbCardIP, UsbCardPort) reports its input as NET, and the card listens there. It prints each
 * firmware image it takes, and each new address after an IP change. Not part of the program.
 *
 *   mono SplicerStandIn.exe src/Data/dev_list.xml
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace SplicerStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: SplicerStandIn.exe dev_list.xml");
                return 2;
            }
            XmlDocument doc = new XmlDocument();
            doc.Load(args[0]);
            List<StandInServer> servers = new List<StandInServer>();
            foreach (XmlElement dev in doc.GetElementsByTagName("dev"))
            {
                SplicerDevice device = new SplicerDevice() { Id = dev.GetAttribute("Id") };
                int status;
                if (int.TryParse(dev.GetAttribute("Status"), out status))
                {
                    device.Status = status;
                }
                StandInServer server = new StandInServer(device.Handle);
                server.PlainHandler = device.HandlePlain;
                server.ConnectionHandler = device.HandleConnection;
                server.Start(dev.GetAttribute("Ip"), int.Parse(dev.GetAttribute("Port")));
                device.Port = server.Port.ToString();
                device.Listen = (ip, port) => Moved("device " + device.Id, server, ip, port);
                servers.Add(server);
                Console.WriteLine("device {0} on {1}:{2}", dev.GetAttribute("Id"), dev.GetAttribute("Ip"), server.Port);

                // a device with a decoder card reports its input as NET
                if (dev.GetAttribute("UsbCardIP").Length == 0 || dev.GetAttribute("UsbCardPort").Length == 0)
                {
                    continue;
                }
                device.InputType = "NET";
                DecoderCard card = new DecoderCard();
                string[] samples = { "clip1.mp4", "clip2.mp4", "picture1.jpg" };
                for (int i = 0; i < samples.Length; i++)
                {
                    card.Files[i + 1] = samples[i];
                }
                StandInServer cardServer = new StandInServer(card.Handle);
                cardServer.Start(dev.GetAttribute("UsbCardIP"), int.Parse(dev.GetAttribute("UsbCardPort")));
                card.Port = cardServer.Port.ToString();
                card.Listen = (ip, port) => Moved("decoder card " + device.Id, cardServer, ip, port);
                servers.Add(cardServer);
                Console.WriteLine("decoder card {0} on {1}:{2}", dev.GetAttribute("Id"), dev.GetAttribute("UsbCardIP"), cardServer.Port);
            }
            Console.WriteLine("press Enter to stop");
            Console.ReadLine();
            foreach (StandInServer server in servers)
            {
                server.Stop();
            }
            return 0;
        }

        static bool Moved(string name, StandInServer server, string ip, int port)
        {
            if (!server.Move(ip, port))
            {
                return false;
            }
            Console.WriteLine("{0} now on {1}:{2}", name, ip, server.Port);
            return true;
        }
    }
}
