// STAND-IN: nadomestek oddaljenega igralca (robota), ki ni del tega programa. Poveže se na
// strežnik (MainForm), se prijavi in igra: vsak premik izbere iz ploščic, ki mu jih pošlje
// vrstica QV. Ni pravi igralec, le toliko, da lahko igro poženemo in pokažemo.
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace RobotPlayer
{
    static class Program
    {
        static int Main(string[] args)
        {
            string host = args.Length > 0 ? args[0] : "localhost";
            int port = args.Length > 1 ? int.Parse(args[1]) : 1176;
            string name = args.Length > 2 ? args[2] : "Nadomestni robot";

            // Strežnik bere in piše en bajt na znak, zato Latin-1.
            Encoding enc = Encoding.GetEncoding("iso-8859-1");
            using (TcpClient client = new TcpClient(host, port))
            {
                StreamReader rd = new StreamReader(client.GetStream(), enc);
                StreamWriter wr = new StreamWriter(client.GetStream(), enc);
                wr.NewLine = "\r\n";
                wr.AutoFlush = true;

                string line = rd.ReadLine();
                if (line == null)
                    return 1;
                Console.WriteLine("< " + line);
                Send(wr, "AVE " + name);

                while ((line = rd.ReadLine()) != null)
                {
                    Console.WriteLine("< " + line);
                    if (line.StartsWith("ADIJO"))
                        break;
                    if (line.StartsWith("ZBUDI_SE"))
                        Send(wr, "BUDEN");
                    else if (line.StartsWith("QV "))
                        Send(wr, "QVR " + ChooseMove(line));
                    // Po "KONEC_IGRE ..." čakamo na naslednjo igro.
                }
            }
            return 0;
        }

        static void Send(StreamWriter wr, string line)
        {
            Console.WriteLine("> " + line);
            wr.WriteLine(line);
        }

        /// <summary>
        /// "QV B|N n" in n trojic "vrsticNaprej stolpec znak". Naprej, če je polje tik pred robotom
        /// (1 0) prosto ali izhod, sicer desno.
        /// </summary>
        static string ChooseMove(string qv)
        {
            string[] w = qv.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            int n = int.Parse(w[2]);
            for (int i = 0; i < n; i++)
            {
                int k = 3 + 3 * i;
                if (w[k] == "1" && w[k + 1] == "0")
                    return (w[k + 2] == "." || w[k + 2] == "x") ? "naprej" : "desno";
            }
            return "desno";
        }
    }
}
