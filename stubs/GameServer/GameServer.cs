// Stand-in for the game's server: an HttpListener on 127.0.0.1 that loads the player's save file, keeps the state in
// memory and answers the game's calls by the path's file name, whatever the host or version.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Web;

public sealed class GameServer : IDisposable
{
    readonly HttpListener listener = new HttpListener();
    readonly JsonObject save;

    public static void Main(string[] args)
    {
        using (new GameServer(int.Parse(args[0]), args.Length > 1 ? args[1] : "example/save.json"))
        {
            Console.WriteLine("game server stand-in on http://127.0.0.1:" + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }
    }

    public GameServer(int port, string savePath)
    {
        save = JsonNode.Parse(File.ReadAllText(savePath)).AsObject();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
    }

    public void Dispose()
    {
        listener.Close();
    }

    void Serve()
    {
        while (true)
        {
            HttpListenerContext context;
            try
            {
                context = listener.GetContext();
            }
            catch (Exception)
            {
                return;
            }
            using (var reader = new StreamReader(context.Request.InputStream))
            {
                var answer = Answer(Path.GetFileName(context.Request.Url.AbsolutePath), HttpUtility.ParseQueryString(reader.ReadToEnd()));
                context.Response.StatusCode = answer == null ? 404 : 200;
                var bytes = Encoding.UTF8.GetBytes(answer ?? "not found");
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }
    }

    string Answer(string file, NameValueCollection form)
    {
        var user = save["userData"];
        var souls = save["soulData"].AsArray();
        switch (file)
        {
            case "buy_soul.php":
                int money = int.Parse(form["money"]);
                if (souls.Any(s => (int)s["soulSeq"] == int.Parse(form["soulSeq"])) || (int)user["soul"] < money)
                {
                    return "ERR";
                }
                var soul = new JsonObject
                {
                    ["seq"] = souls.Select(s => (int)s["seq"]).DefaultIfEmpty(0).Max() + 1,
                    ["soulSeq"] = int.Parse(form["soulSeq"]),
                    ["weaponSeq"] = int.Parse(form["wepSeq"]),
                    ["acc1Seq"] = int.Parse(form["accSeq"]),
                    ["acc2Seq"] = 0,
                    ["updDate"] = string.Empty,
                };
                souls.Add(soul);
                user["soul"] = (int)user["soul"] - money;
                return new JsonArray(soul.DeepClone()).ToJsonString();

            case "buy_weapon_print.php":
            case "buy_acc_print.php":
                var items = save["itemData"].AsArray();
                var item = items.FirstOrDefault(i => (int)i["itemSeq"] == int.Parse(form["itemSeq"]));
                if (item == null)
                {
                    items.Add(new JsonObject
                    {
                        ["seq"] = items.Select(i => (int)i["seq"]).DefaultIfEmpty(0).Max() + 1,
                        ["itemSeq"] = int.Parse(form["itemSeq"]),
                        ["num"] = 1,
                    });
                }
                else
                {
                    item["num"] = (int)item["num"] + 1;
                }
                user["soul"] = (int)user["soul"] - int.Parse(form["money"]);
                return items.ToJsonString();

            case "equip_item.php":
            case "equip_cmp_item.php":
                var equipped = souls.First(s => (int)s["seq"] == int.Parse(form["soulSeq"]));
                equipped["weaponSeq"] = int.Parse(form["weaponSeq"]);
                equipped["acc1Seq"] = int.Parse(form["acc1Seq"]);
                equipped["acc2Seq"] = int.Parse(form["acc2Seq"]);
                return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            case "update_event_layer.php":
                user["eventLayer"] = int.Parse(form["eventLayer"]);
                return form["eventLayer"];
        }
        return null;
    }
}
