// Replacement of the app's backend (not the real server): faces and the club. Faces and activities come from
// the data files beside the server (data/faces.json, data/activities.json; the images are blank placeholder
// art); counters start at zero and are raised by what clients send.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace TransferServer
{
    public class Club
    {
        const string Host = "http://server.example";
        // ClubSetPicCount TYPE: what is counted
        public const int CountView = 1, CountLike = 2, CountResend = 3;

        class ClubPicture
        {
            public long Id;
            public long ActivityId;
            public JsonObject Data;
            public int Views, Likes, Resends;
            public HashSet<string> LikedBy = new HashSet<string>();
        }

        readonly Accounts m_Accounts;
        readonly string m_DataDir;
        readonly JsonObject m_Faces;
        readonly JsonArray m_Activities;
        readonly List<ClubPicture> m_Pictures = new List<ClubPicture>();

        public Club(Accounts accounts, string dataDir)
        {
            m_Accounts = accounts;
            m_DataDir = dataDir;
            m_Faces = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "faces.json"))).AsObject();
            m_Activities = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "activities.json"))).AsArray();
            foreach (JsonNode activity in m_Activities)
            {
                foreach (JsonNode picture in activity["pictures"].AsArray())
                {
                    m_Pictures.Add(new ClubPicture { Id = (long)picture["PID"], ActivityId = (long)activity["AID"], Data = picture.AsObject() });
                }
            }
        }

        public void AddRoutes(Dictionary<string, Func<JsonObject, HttpRequest, JsonObject>> routes)
        {
            routes["/api/facingget"] = FaceList;
            routes["/api/activity/info"] = Intro;
            routes["/api/activity/get"] = Detail;
            routes["/api/activity/picdetail"] = PictureDetail;
            routes["/api/activity/piccount"] = SetCount;
        }

        JsonObject FaceList(JsonObject request, HttpRequest http)
        {
            if (m_Accounts.SessionPhone((string)request["SID"]) == null)
            {
                JsonObject refused = Accounts.Answer(request, 6, "unknown session");
                refused["Data"] = new JsonArray();
                return refused;
            }
            JsonArray faces = m_Faces["faces"].AsArray();
            JsonObject answer = Accounts.Answer(request, 0, "");
            answer["Data"] = new JsonArray(new JsonObject
            {
                ["SFV"] = (int)m_Faces["SFV"], ["NUM"] = faces.Count,
                ["info"] = new JsonArray(faces.Select(f => (JsonNode)new JsonObject
                {
                    ["PID"] = (long)f["PID"], ["NAME"] = (string)f["NAME"],
                    ["CPUL"] = Host + "/faces/" + (long)f["PID"] + "_t.png", ["CPU"] = Host + "/faces/" + (long)f["PID"] + ".png",
                }).ToArray()),
            });
            return answer;
        }

        JsonObject Intro(JsonObject request, HttpRequest http)
        {
            JsonObject answer = Accounts.Answer(request, m_Accounts.SessionPhone((string)request["SID"]) == null ? 6 : 0, "");
            answer["Data"] = new JsonArray((int)answer["RC"] != 0 ? new JsonNode[0] : m_Activities.Select(a => (JsonNode)new JsonObject
            {
                ["AN"] = (string)a["AN"], ["AID"] = (long)a["AID"], ["AE"] = (int)a["AE"], ["FLAG"] = (int)a["FLAG"],
                ["ATB"] = (string)a["ATB"], ["ATE"] = (string)a["ATE"],
            }).ToArray());
            return answer;
        }

        // RC 1: the pictures of activity AID; RC 0: those of every activity (home). RN pictures from POS.
        // TYPE 1 (adverts) adds the activity's advert as an RT 1 item.
        JsonObject Detail(JsonObject request, HttpRequest http)
        {
            JsonObject answer = Accounts.Answer(request, 0, "");
            if (m_Accounts.SessionPhone((string)request["SID"]) == null)
            {
                answer["RC"] = 6;
                answer["MSG"] = "unknown session";
                answer["Data"] = new JsonArray();
                return answer;
            }
            long activity = (long)request["AID"];
            int start = (int)request["POS"], count = (int)request["RN"];
            List<ClubPicture> all = m_Pictures.Where(p => (int)request["RC"] == 0 || p.ActivityId == activity).ToList();
            List<ClubPicture> page = all.Skip(start).Take(count).ToList();
            var data = new JsonArray(new JsonObject
            {
                ["RT"] = 0, ["RANUM"] = all.Count, ["HN"] = start + page.Count < all.Count ? 1 : 0, ["POS"] = start + page.Count,
                ["Data"] = new JsonArray(page.Select(p => (JsonNode)new JsonObject
                {
                    ["PN"] = (string)p.Data["PN"], ["PID"] = p.Id, ["PW"] = 320, ["PH"] = 240, ["URL"] = Host + "/club/" + p.Id + ".png",
                }).ToArray()),
            });
            JsonNode advert = m_Activities.FirstOrDefault(a => (long)a["AID"] == activity)?["adverts"].AsArray().FirstOrDefault();
            if ((int)request["TYPE"] == 1 && advert != null)
            {
                data.Add(new JsonObject
                {
                    ["RT"] = 1, ["RC"] = 0, ["TID"] = (long)advert["TID"], ["ADVN"] = (string)advert["ADVN"],
                    ["CPU"] = Host + "/club/adv" + (long)advert["TID"] + ".png", ["VURL"] = (string)advert["VURL"],
                });
            }
            answer["Data"] = data;
            return answer;
        }

        JsonObject PictureDetail(JsonObject request, HttpRequest http)
        {
            string phone = m_Accounts.SessionPhone((string)request["SID"]);
            ClubPicture picture = m_Pictures.FirstOrDefault(p => p.Id == (long)request["PID"]);
            JsonObject answer = Accounts.Answer(request, phone == null ? 6 : picture == null ? 9 : 0, phone == null ? "unknown session" : picture == null ? "unknown picture" : "");
            lock (m_Pictures)
            {
                answer["SN"] = picture == null ? "" : picture.ActivityId.ToString();
                answer["URL"] = picture == null ? "" : Host + "/club/" + picture.Id + ".png";
                answer["SCAN"] = picture == null ? 0 : picture.Views;
                answer["HASLIKE"] = picture != null && picture.LikedBy.Contains(phone ?? "") ? 1 : 0;
                answer["LIKE"] = picture == null ? 0 : picture.Likes;
                answer["TT"] = picture == null ? 0 : picture.Resends;
                answer["PC"] = picture == null ? "" : (string)picture.Data["PC"];
                answer["PN"] = picture == null ? "" : (string)picture.Data["PN"];
            }
            return answer;
        }

        JsonObject SetCount(JsonObject request, HttpRequest http)
        {
            string phone = m_Accounts.SessionPhone((string)request["SID"]);
            ClubPicture picture = m_Pictures.FirstOrDefault(p => p.Id == (long)request["PID"]);
            if (phone == null || picture == null)
            {
                return Accounts.Answer(request, phone == null ? 6 : 9, phone == null ? "unknown session" : "unknown picture");
            }
            lock (m_Pictures)
            {
                switch ((int)request["TYPE"])
                {
                    case CountView: picture.Views++; break;
                    case CountLike: if (picture.LikedBy.Add(phone)) picture.Likes++; break;
                    case CountResend: picture.Resends++; break;
                    default: return Accounts.Answer(request, 10, "unknown TYPE");
                }
            }
            return Accounts.Answer(request, 0, "");
        }

        // The faces' and the club's images: blank placeholder files; null for other paths.
        public HttpResponse Transfer(HttpRequest request)
        {
            string file = null;
            string name = Path.GetFileNameWithoutExtension(request.Path);
            if (request.Path.StartsWith("/faces/") && m_Faces["faces"].AsArray().Any(f => name.TrimEnd('_', 't') == ((long)f["PID"]).ToString()))
            {
                file = name.EndsWith("_t") ? "face_t.png" : "face.png";
            }
            else if (request.Path.StartsWith("/club/") && (m_Pictures.Any(p => p.Id.ToString() == name) || name.StartsWith("adv")))
            {
                file = "picture.png";
            }
            return file == null || request.Method != "GET" ? null : Pictures.Content(File.ReadAllBytes(Path.Combine(m_DataDir, file)), request);
        }
    }
}
