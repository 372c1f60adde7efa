// Replacement of the app's backend (not the real server): accounts, verify codes, sessions, profiles and
// feedback. A verify code or a reset password would go out by SMS: here it is printed where the person running
// the server reads it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Text.Json.Nodes;

namespace TransferServer
{
    public class Account
    {
        public string Phone;
        public string Password;
        public bool Verified;
        public string PushChannel;
        public Dictionary<string, string> Profile = new Dictionary<string, string>();
        public string HeadImageUrl;
        public List<string> Feedback = new List<string>();
    }

    public class Accounts
    {
        readonly ServerSettings m_Settings;
        readonly LongLink m_LongLink;
        readonly Dictionary<string, Account> m_Accounts = new Dictionary<string, Account>();
        readonly Dictionary<string, string> m_VerifyCodes = new Dictionary<string, string>();
        // session id -> phone and the push channel (STK) of the device that logged on
        readonly Dictionary<string, (string Phone, string Device)> m_Sessions = new Dictionary<string, (string Phone, string Device)>();
        readonly Random m_Random = new Random();

        // Files served by GET, by path.
        public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();

        static readonly string[] ProfileFields = { "AREA", "EMAIL", "BIRTHDAY", "COMPANY", "SEX", "NN" };

        public Accounts(ServerSettings settings, LongLink longLink)
        {
            m_Settings = settings;
            m_LongLink = longLink;
        }

        public void AddRoutes(Dictionary<string, Func<JsonObject, HttpRequest, JsonObject>> routes)
        {
            routes["/api/account/register"] = Register;
            routes["/api/account/getvercode"] = GetVerifyCode;
            routes["/api/account/vercode"] = VerifyCode;
            routes["/api/account/set"] = SetPassword;
            routes["/api/account/loggingon"] = Logon;
            routes["/api/account/loginout"] = Logout;
            routes["/api/user/modpassword"] = ChangePassword;
            routes["/api/account/resetpassword"] = ResetPassword;
            routes["/api/user/get"] = GetUserInfo;
            routes["/api/user/headimg"] = SetAccount;
            routes["/api/setting/idea"] = Feedback;
        }

        public Account Find(string phone)
        {
            lock (m_Accounts)
            {
                Account account;
                return m_Accounts.TryGetValue(phone ?? "", out account) ? account : null;
            }
        }

        // The phone of a live session id, or null.
        public string SessionPhone(string sid)
        {
            lock (m_Accounts)
            {
                (string Phone, string Device) session;
                return m_Sessions.TryGetValue(sid ?? "", out session) ? session.Phone : null;
            }
        }

        public string LastVerifyCode(string phone)
        {
            lock (m_Accounts)
            {
                string code;
                return m_VerifyCodes.TryGetValue(phone, out code) ? code : null;
            }
        }

        // FID as the request's, RC, and MSG when there is one
        internal static JsonObject Answer(JsonObject request, int rc, string message = null)
        {
            var answer = new JsonObject { ["FID"] = (int?)request["FID"] ?? -1, ["RC"] = rc };
            if (message != null)
            {
                answer["MSG"] = message;
            }
            return answer;
        }

        static string FromBase64(JsonNode value)
        {
            return value == null ? null : Encoding.UTF8.GetString(Convert.FromBase64String((string)value));
        }

        bool IsSigned(JsonObject request)
        {
            string md = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes((string)request["PN"] + (string)request["TM"] + m_Settings.SecurityKey)));
            return md == (string)request["MD"];
        }

        JsonObject Register(JsonObject request, HttpRequest http)
        {
            if (!IsSigned(request))
            {
                JsonObject refused = Answer(request, 2, "MD does not match");
                refused["REG"] = 0;
                return refused;
            }
            lock (m_Accounts)
            {
                string phone = (string)request["PN"];
                Account account = Find(phone);
                bool registered = account != null && account.Password != null;
                if (account == null)
                {
                    m_Accounts[phone] = new Account { Phone = phone };
                }
                JsonObject answer = Answer(request, 0);
                answer["REG"] = registered ? 1 : 0;
                return answer;
            }
        }

        JsonObject GetVerifyCode(JsonObject request, HttpRequest http)
        {
            if (!IsSigned(request))
            {
                return Answer(request, 2, "MD does not match");
            }
            string phone = (string)request["PN"];
            string code;
            lock (m_Accounts)
            {
                code = m_Random.Next(0, 10000).ToString("D4");
                m_VerifyCodes[phone] = code;
            }
            Console.WriteLine("[sms] verify code for " + phone + ": " + code);
            return Answer(request, 0);
        }

        JsonObject VerifyCode(JsonObject request, HttpRequest http)
        {
            string phone = (string)request["PN"];
            lock (m_Accounts)
            {
                if (LastVerifyCode(phone) == null || LastVerifyCode(phone) != (string)request["VERC"])
                {
                    return Answer(request, 3, "wrong verify code");
                }
                m_VerifyCodes.Remove(phone);
                Account account = Find(phone);
                if (account == null)
                {
                    account = new Account { Phone = phone };
                    m_Accounts[phone] = account;
                }
                account.Verified = true;
                return Answer(request, 0);
            }
        }

        JsonObject SetPassword(JsonObject request, HttpRequest http)
        {
            Account account = Find((string)request["PN"]);
            if (account == null || !account.Verified)
            {
                return Answer(request, 4, "phone number not verified");
            }
            account.Password = FromBase64(request["UP"]);
            account.PushChannel = (string)request["STK"];
            return Answer(request, 0);
        }

        JsonObject Logon(JsonObject request, HttpRequest http)
        {
            Account account = Find((string)request["PN"]);
            JsonObject answer;
            if (account == null || account.Password == null || account.Password != FromBase64(request["UP"]))
            {
                answer = Answer(request, 5, "wrong phone number or password");
                answer["Data"] = new JsonArray();
                return answer;
            }
            string sid = Guid.NewGuid().ToString("N").ToUpperInvariant();
            string device = (string)request["STK"];
            List<string> elsewhere;
            lock (m_Accounts)
            {
                elsewhere = m_Sessions.Where(s => s.Value.Phone == account.Phone && s.Value.Device != device).Select(s => s.Key).ToList();
                m_Sessions[sid] = (account.Phone, device);
                account.PushChannel = device;
            }
            m_LongLink.LoggedOnElsewhere(elsewhere);
            answer = Answer(request, 0);
            answer["Data"] = new JsonArray(new JsonObject { ["RT"] = 0, ["RC"] = 0, ["SID"] = sid, ["CIP"] = m_LongLink.Address });
            return answer;
        }

        JsonObject Logout(JsonObject request, HttpRequest http)
        {
            lock (m_Accounts)
            {
                if (!m_Sessions.Remove((string)request["SID"] ?? ""))
                {
                    return Answer(request, 6, "unknown session");
                }
            }
            return Answer(request, 0);
        }

        // The account of the request's SID, or null.
        Account SessionAccount(JsonObject request)
        {
            return Find(SessionPhone((string)request["SID"]));
        }

        JsonObject ChangePassword(JsonObject request, HttpRequest http)
        {
            Account account = SessionAccount(request);
            if (account == null)
            {
                return Answer(request, 6, "unknown session");
            }
            if (account.Password != FromBase64(request["OUP"]))
            {
                return Answer(request, 5, "wrong password");
            }
            account.Password = FromBase64(request["NUP"]);
            return Answer(request, 0);
        }

        JsonObject ResetPassword(JsonObject request, HttpRequest http)
        {
            if (!IsSigned(request))
            {
                return Answer(request, 2, "MD does not match");
            }
            Account account = Find((string)request["PN"]);
            if (account == null || account.Password == null)
            {
                return Answer(request, 7, "phone number not registered");
            }
            lock (m_Accounts)
            {
                account.Password = m_Random.Next(0, 1000000).ToString("D6");
            }
            Console.WriteLine("[sms] new password for " + account.Phone + ": " + account.Password);
            return Answer(request, 0);
        }

        JsonObject GetUserInfo(JsonObject request, HttpRequest http)
        {
            Account account = SessionAccount(request);
            if (account == null)
            {
                return Answer(request, 6, "unknown session");
            }
            JsonObject answer = Answer(request, 0);
            foreach (KeyValuePair<string, string> field in account.Profile)
            {
                answer[field.Key] = field.Value;
            }
            answer["URL"] = account.HeadImageUrl;
            answer["PN"] = account.Phone;
            return answer;
        }

        JsonObject SetAccount(JsonObject request, HttpRequest http)
        {
            Account account = SessionAccount(request);
            if (account == null)
            {
                return Answer(request, 6, "unknown session");
            }
            foreach (string field in ProfileFields.Where(f => request[f] != null))
            {
                account.Profile[field] = (string)request[field];
            }
            byte[] image = Multipart.Part(http, "filename");
            if (image != null)
            {
                string path = "/headimg/" + account.Phone + ".jpg";
                lock (Files)
                {
                    Files[path] = image;
                }
                account.HeadImageUrl = "http://ca.transfer-service.example" + path;
            }
            return Answer(request, 0);
        }

        JsonObject Feedback(JsonObject request, HttpRequest http)
        {
            Account account = SessionAccount(request);
            if (account == null)
            {
                return Answer(request, 6, "unknown session");
            }
            lock (account.Feedback)
            {
                account.Feedback.Add(FromBase64(request["QC"]));
            }
            return Answer(request, 0);
        }

        // The request's JSON: the body, or the "Data" part of a multipart body.
        public static JsonObject RequestJson(HttpRequest http)
        {
            byte[] data = Multipart.Part(http, "Data") ?? http.Body;
            return JsonNode.Parse(Encoding.UTF8.GetString(data)).AsObject();
        }
    }

    public static class Multipart
    {
        // The content of the part with the given name; null when the body is not multipart or has no such part.
        // Lines may end in CRLF or LF alone.
        public static byte[] Part(HttpRequest http, string name)
        {
            string type;
            if (!http.Headers.TryGetValue("Content-Type", out type) || !type.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            // Everything after boundary= is taken as the boundary. RFC 2046 lets the boundary be
            // quoted and followed by other parameters, and here those quotes or parameters would
            // stay part of it.
            string boundary = "--" + type.Substring(type.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase) + "boundary=".Length).Trim();
            string body = Encoding.Latin1.GetString(http.Body);
            foreach (string part in body.Split(boundary))
            {
                Match headEnd = Regex.Match(part, "\r?\n\r?\n");
                if (!headEnd.Success || !part.Substring(0, headEnd.Index).Contains("name=\"" + name + "\""))
                {
                    continue;
                }
                string content = part.Substring(headEnd.Index + headEnd.Length);
                content = content.EndsWith("\r\n") ? content.Substring(0, content.Length - 2) : content.EndsWith("\n") ? content.Substring(0, content.Length - 1) : content;
                return Encoding.Latin1.GetBytes(content);
            }
            return null;
        }
    }
}
