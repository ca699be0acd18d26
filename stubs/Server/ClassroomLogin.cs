// Sign-in routes of the classroom API: password login, QR login and the teacher's profile.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Server
{
    partial class Classroom
    {
        /// <summary>QR codes handed out: qrtoken to the uid of the teacher who scanned it ("" until then) and when it was made.</summary>
        private readonly Dictionary<string, Tuple<string, DateTime>> qrCodes = new Dictionary<string, Tuple<string, DateTime>>();

        partial void AddLoginRoutes()
        {
            routes["/wisepc/login/login"] = form =>
            {
                foreach (JObject account in data["accounts"])
                    if ((string)account["username"] == form["username"] && (string)account["password"] == form["password"])
                        return Ok(new { token = account["token"], uid = account["uid"] });
                return Fail(10009, "用户名或密码错误");
            };
            routes["/wisepc/login/getlogincode"] = form =>
            {
                string qrtoken = Guid.NewGuid().ToString("N");
                qrCodes[qrtoken] = Tuple.Create("", DateTime.Now);
                return Ok(new { url = DataHost + "/wisepc/login/scan?qrtoken=" + qrtoken, qrtoken = qrtoken });
            };
            // Opened by the teacher's phone app from the QR code, signed in as the given account.
            routes["/wisepc/login/scan"] = form =>
            {
                if (!qrCodes.ContainsKey(form["qrtoken"]))
                    return Fail(30000, "二维码不存在");
                qrCodes[form["qrtoken"]] = Tuple.Create(form["uid"], qrCodes[form["qrtoken"]].Item2);
                return Ok(new { msg = "ok" });
            };
            // code "1": the QR code has expired (two minutes) and a new one is needed.
            routes["/wisepc/login/polllogincode"] = form =>
            {
                Tuple<string, DateTime> code;
                bool lost = !qrCodes.TryGetValue(form["qrtoken"], out code) || DateTime.Now - code.Item2 > TimeSpan.FromMinutes(2);
                return Ok(new { code = lost ? "1" : "0" });
            };
            // status "1" once the code has been scanned, with the scanning teacher's session.
            routes["/wisepc/login/getscanlogintoken"] = form =>
            {
                Tuple<string, DateTime> code;
                if (qrCodes.TryGetValue(form["qrtoken"], out code) && code.Item1 != "")
                    foreach (JObject account in data["accounts"])
                        if ((string)account["uid"] == code.Item1)
                            return Ok(new { status = "1", token = account["token"], uid = account["uid"] });
                return Ok(new { status = "0", token = "", uid = "" });
            };
            routes["/wisepc/user/getuserinfo"] = form =>
            {
                JObject teacher = Teacher(form);
                return teacher == null ? Fail(10000, "未登录") : Ok(teacher["info"]);
            };
        }
    }
}
