using System;
using System.Text;
using NetworkApi;

namespace NetworkExample
{
    // Usage: NetworkExample <host> <port> <text>: sends the text and prints the first answer.
    class Program
    {
        static void Main(string[] args)
        {
            var client = new SocketClient(args[0], int.Parse(args[1]));
            client.Connect();
            byte[] text = Encoding.UTF8.GetBytes(args[2] + "\n");
            client.Send(text, 0, text.Length);
            var answer = new byte[4096];
            int read = client.Recieve(answer);
            Console.WriteLine(Encoding.UTF8.GetString(answer, 0, Math.Max(read, 0)));
            client.Close();
        }
    }
}
