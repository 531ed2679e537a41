// Stand-in for the Armory web service (wowarmory.com), which no longer exists. It is a small
// HTTP server of our own on 127.0.0.1 that the program reaches as its web proxy (HTTP_PROXY or
// WebRequest.DefaultWebProxy), so it takes proxy-form requests and answers by path and query:
//   /character-sheet.xml?r={realm}&cn={name}  -> {folder}/characters/{realm}/{name}.xml
//   /item-tooltip.xml?i={id}                  -> {folder}/items/{id}.xml
//   /wow-icons/_images/64x64/{icon}.jpg        -> a blank 64x64 placeholder image (a bitmap)
// A character or item it does not hold gets a page without characterInfo / itemTooltips.
// Run it with: dotnet run --project stubs/ArmouryServer -- PORT FOLDER
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace HeadCounter.Armourer.Stubs
{
    public class ArmouryServer
    {
        private const string EmptyPage = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><page></page>";

        private readonly string _folder;
        private readonly TcpListener _listener;

        public ArmouryServer(int port, string folder)
        {
            _folder = folder;
            _listener = new TcpListener(IPAddress.Loopback, port);
        }

        public int Port
        {
            get { return ((IPEndPoint)_listener.LocalEndpoint).Port; }
        }

        public static void Main(string[] args)
        {
            var server = new ArmouryServer(Convert.ToInt32(args[0]), args[1]);
            server.Start();
            Console.WriteLine("Armory stand-in listening on 127.0.0.1:" + server.Port + ", serving " + args[1]);
            Task.Delay(-1).Wait();
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(AcceptLoop);
        }

        public void Stop()
        {
            _listener.Stop();
        }

        private async Task AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await _listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Answer(client));
            }
        }

        private void Answer(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                var reader = new StreamReader(stream, Encoding.ASCII);
                var requestLine = reader.ReadLine();
                while (!string.IsNullOrEmpty(reader.ReadLine()))
                {
                }

                var target = requestLine == null ? "/" : requestLine.Split(' ')[1];
                var uri = new Uri(new Uri("http://localhost"), target);
                var path = uri.AbsolutePath;
                while (path.Contains("//"))
                    path = path.Replace("//", "/");

                var query = System.Web.HttpUtility.ParseQueryString(uri.Query);
                byte[] body;
                var contentType = "text/xml; charset=utf-8";
                var status = "200 OK";

                if (path == "/character-sheet.xml")
                {
                    body = ReadPage(Path.Combine("characters", Path.GetFileName(query["r"] ?? ""), Path.GetFileName(query["cn"] ?? "") + ".xml"));
                }
                else if (path == "/item-tooltip.xml")
                {
                    body = ReadPage(Path.Combine("items", Path.GetFileName(query["i"] ?? "") + ".xml"));
                }
                else if (path.StartsWith("/wow-icons/_images/64x64/"))
                {
                    // Every icon request gets the same all-white 24-bit BMP, labelled image/jpeg,
                    // whereas the Armory served each icon as its own JPEG picture.
                    body = BlankBitmap(64, 64);
                    contentType = "image/jpeg";
                }
                else
                {
                    body = Encoding.UTF8.GetBytes("Not found");
                    contentType = "text/plain";
                    status = "404 Not Found";
                }

                var head = "HTTP/1.1 " + status + "\r\nContent-Type: " + contentType + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n";
                var headBytes = Encoding.ASCII.GetBytes(head);
                stream.Write(headBytes, 0, headBytes.Length);
                stream.Write(body, 0, body.Length);
            }
        }

        private byte[] ReadPage(string relativePath)
        {
            var file = Path.Combine(_folder, relativePath);
            return File.Exists(file) ? File.ReadAllBytes(file) : Encoding.UTF8.GetBytes(EmptyPage);
        }

        private static byte[] BlankBitmap(int width, int height)
        {
            var rowSize = width * 3;
            var imageSize = rowSize * height;
            using (var memory = new MemoryStream())
            using (var writer = new BinaryWriter(memory))
            {
                writer.Write((byte)'B');
                writer.Write((byte)'M');
                writer.Write(54 + imageSize);
                writer.Write(0);
                writer.Write(54);
                writer.Write(40);
                writer.Write(width);
                writer.Write(height);
                writer.Write((short)1);
                writer.Write((short)24);
                writer.Write(0);
                writer.Write(imageSize);
                writer.Write(2835);
                writer.Write(2835);
                writer.Write(0);
                writer.Write(0);
                for (var i = 0; i < imageSize; i++)
                    writer.Write((byte)0xFF);
                writer.Flush();
                return memory.ToArray();
            }
        }
    }
}
