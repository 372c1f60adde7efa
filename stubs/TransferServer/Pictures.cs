// Replacement of the app's backend (not the real server): pictures sent to phone numbers. A picture is
// announced (pre-send), uploaded at its URL (resumable), then reported sent on the long link; the server
// makes its thumbnail and pushes it to the receivers. An upload that is no image is refused.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using SkiaSharp;

namespace TransferServer
{
    public class Picture
    {
        public long Id;
        public string Sender;
        public uint SendIndex;
        public string[] Receivers;
        public string Text;
        public string Time;
        public byte[] Data = new byte[0];
        public byte[] Thumbnail;
    }

    public class Pictures
    {
        const string Host = "http://api.quicktransfer.example";
        readonly Accounts m_Accounts;
        readonly Dictionary<long, Picture> m_Pictures = new Dictionary<long, Picture>();
        long m_LastId;

        public Pictures(Accounts accounts)
        {
            m_Accounts = accounts;
        }

        public void AddRoutes(Dictionary<string, Func<JsonObject, HttpRequest, JsonObject>> routes)
        {
            routes["/api/pic/attaching"] = PreSend;
        }

        public Picture Find(long id)
        {
            lock (m_Pictures)
            {
                Picture picture;
                return m_Pictures.TryGetValue(id, out picture) ? picture : null;
            }
        }

        static string ImagePath(long id)
        {
            return "/pic/" + id + ".jpg";
        }

        static string ThumbnailPath(long id)
        {
            return "/pic/" + id + "_t.jpg";
        }

        JsonObject PreSend(JsonObject request, HttpRequest http)
        {
            var answer = new JsonObject { ["FID"] = 11 };
            string sender = m_Accounts.SessionPhone((string)request["SID"]);
            string[] receivers = ((string)request["DO"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            if (sender == null || receivers.Length == 0)
            {
                answer["RC"] = sender == null ? 6 : 8;
                answer["MSG"] = sender == null ? "unknown session" : "no receiver";
                answer["PIP"] = "";
                answer["Data"] = new JsonArray();
                return answer;
            }
            var picture = new Picture
            {
                Sender = sender, SendIndex = (uint)request["SSN"], Receivers = receivers,
                Text = Encoding.UTF8.GetString(Convert.FromBase64String((string)request["PC"] ?? "")), Time = (string)request["TM"],
            };
            lock (m_Pictures)
            {
                picture.Id = ++m_LastId;
                m_Pictures[picture.Id] = picture;
            }
            answer["RC"] = 0;
            answer["PID"] = picture.Id;
            answer["PIP"] = Host + ImagePath(picture.Id);
            answer["Data"] = new JsonArray(receivers.Select(phone => (JsonNode)new JsonObject
            {
                ["PN"] = phone, ["URL"] = Host + ImagePath(picture.Id), ["RC"] = m_Accounts.Find(phone)?.Password != null ? 0 : 1,
            }).ToArray());
            return answer;
        }

        // Uploads and downloads at the pictures' URLs; null for other paths.
        public HttpResponse Transfer(HttpRequest request)
        {
            if (!request.Path.StartsWith("/pic/"))
            {
                return null;
            }
            string name = Path.GetFileNameWithoutExtension(request.Path);
            bool thumbnail = name.EndsWith("_t");
            long id;
            Picture picture = long.TryParse(thumbnail ? name.Substring(0, name.Length - 2) : name, out id) ? Find(id) : null;
            if (picture == null)
            {
                return HttpResponse.NotFound();
            }
            if (request.Method == "GET")
            {
                byte[] content = thumbnail ? picture.Thumbnail : picture.Data;
                return content == null || content.Length == 0 ? HttpResponse.NotFound() : Content(content, request);
            }
            lock (picture)
            {
                string cookie;
                request.Headers.TryGetValue("Cookie", out cookie);
                if (cookie == "upload=2")
                {
                    picture.Data = request.Body;
                }
                else if (cookie == "upload=21")
                {
                    picture.Data = picture.Data.Concat(request.Body).ToArray();
                }
                var answer = new JsonObject { ["FID"] = 11, ["RC"] = 0, ["PID"] = picture.Id, ["POS"] = picture.Data.Length };
                return HttpResponse.Json(answer.ToJsonString());
            }
        }

        // The whole content, or from the start of a "Range: bytes=N-" request (206).
        public static HttpResponse Content(byte[] content, HttpRequest request)
        {
            var response = new HttpResponse { ContentType = "image/jpeg", Body = content };
            string range;
            if (request.Headers.TryGetValue("Range", out range) && range.StartsWith("bytes=") && range.EndsWith("-"))
            {
                int start = int.Parse(range.Substring(6, range.Length - 7));
                response.Status = 206;
                response.Reason = "Partial Content";
                response.Body = content.Skip(start).ToArray();
                response.Headers["Content-Range"] = "bytes " + start + "-" + (content.Length - 1) + "/" + content.Length;
            }
            return response;
        }

        // The picture was sent: makes its thumbnail; false when the upload is no image.
        public bool Complete(Picture picture)
        {
            using (SKCodec codec = SKCodec.Create(new MemoryStream(picture.Data)))
            using (SKBitmap image = codec == null ? null : SKBitmap.Decode(codec))
            {
                if (image == null)
                {
                    return false;
                }
                int width = Math.Min(160, image.Width);
                int height = Math.Max(1, image.Height * width / image.Width);
                using (SKBitmap small = image.Resize(new SKImageInfo(width, height), new SKSamplingOptions(SKFilterMode.Linear)))
                using (SKData jpeg = small.Encode(SKEncodedImageFormat.Jpeg, 80))
                {
                    picture.Thumbnail = jpeg.ToArray();
                }
            }
            return true;
        }

        // The push of a new picture to one receiver (FID 16); MI is set when it is sent.
        public JsonObject NewMessage(Picture picture)
        {
            return new JsonObject
            {
                ["FID"] = 16,
                ["Data"] = new JsonArray(new JsonObject
                {
                    ["SSN"] = picture.SendIndex, ["PID"] = picture.Id, ["PN"] = picture.Sender, ["TM"] = picture.Time, ["PC"] = picture.Text,
                    ["URL"] = Host + ImagePath(picture.Id), ["LURL"] = Host + ThumbnailPath(picture.Id),
                }),
            };
        }

        public static string ImageUrl(long id)
        {
            return Host + ImagePath(id);
        }
    }
}
