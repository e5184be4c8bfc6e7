// Stand-in for the call recorder (VCLog6): not the recorder, only what the service meets of it.
// It listens on the VoicePort and answers the service's commands (ext=E;record|forcerec=1/0/3/4;
// agentlogin=ID; callin=..;callerid=..; HeartBeat; chan=) with the record events the service parses,
// and keeps the recorder's tables (voiceparam, channelparam, RECORDORIGINALDATA, see recorder.sql):
// a stopped recording becomes a RECORDORIGINALDATA row. It never listens on 3070 (no licence server).
// Usage: mono RecorderStandIn.exe [port] [odbc connection string]
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

class Program
{
    static string mConnectionString = "Driver={MariaDB Unicode};Server=127.0.0.1;Port=3306;Database=VCLog;Uid=sdk;Pwd=sdkpass;";
    static readonly object mLocker = new object();
    // extension -> call fields the recorder tells in its events
    static readonly Dictionary<string, Dictionary<string, string>> mCalls = new Dictionary<string, Dictionary<string, string>>();
    static int mSequence;

    static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 3020;
        if (args.Length > 1) mConnectionString = args[1];
        TcpListener listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine("Recorder stand-in listening on 127.0.0.1:{0}", port);
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            Console.WriteLine("Service connected from {0}", client.Client.RemoteEndPoint);
            new Thread(() => Serve(client)) { IsBackground = true }.Start();
        }
    }

    static void Serve(TcpClient client)
    {
        try
        {
            using (client)
            using (StreamReader reader = new StreamReader(client.GetStream(), Encoding.Default))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string reply = Handle(line);
                    if (reply == null) continue;
                    byte[] bytes = Encoding.Default.GetBytes(reply + "\r\n");
                    client.GetStream().Write(bytes, 0, bytes.Length);
                }
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine("Connection closed: {0}", ex.Message);
        }
    }

    static string Handle(string line)
    {
        Console.WriteLine("<< {0}", line);
        Dictionary<string, string> items = new Dictionary<string, string>();
        foreach (string part in line.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
        {
            int index = part.IndexOf('=');
            if (index > 0) items[part.Substring(0, index).Trim()] = part.Substring(index + 1).Trim();
        }
        string ext;
        if (!items.TryGetValue("ext", out ext)) return null;   // HeartBeat, chan=

        lock (mLocker)
        {
            Dictionary<string, string> call;
            if (!mCalls.TryGetValue(ext, out call))
            {
                call = new Dictionary<string, string> { { "callin", "1" }, { "callerid", "" }, { "calledid", ext }, { "agentid", "" } };
                mCalls[ext] = call;
            }
            if (items.ContainsKey("agentlogin")) call["agentid"] = items["agentlogin"];
            foreach (string key in new[] { "callin", "callerid", "calledid" })
                if (items.ContainsKey(key)) call[key] = items[key];

            string action;
            if (!items.TryGetValue("record", out action) && !items.TryGetValue("forcerec", out action)) return null;
            string now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            if (action == "1")
            {
                int[] channel = FindChannel(ext);
                if (channel == null) return null;
                call["chan"] = channel[1].ToString();
                call["refno"] = string.Format("V{0:00}{1:000}{2:yyyyMMddHHmmss}{3:000}", channel[0], channel[1], DateTime.Now, ++mSequence % 1000);
                call["startrecordtime"] = now;
                call.Remove("stoprecordtime");
            }
            else if (!call.ContainsKey("refno") || (action != "0" && action != "3" && action != "4"))
            {
                return null;
            }
            if (action == "0") call["stoprecordtime"] = now;

            StringBuilder reply = new StringBuilder("record=" + action + ";");
            foreach (string key in new[] { "refno", "chan", "callin", "callerid", "calledid", "agentid", "startrecordtime", "stoprecordtime" })
                if (call.ContainsKey(key)) reply.AppendFormat("{0}={1};", key, call[key]);
            reply.Replace("chan=", "extension=" + ext + ";chan=");
            if (action == "0")
            {
                SaveRecord(ext, call);
                call.Remove("refno");
            }
            Console.WriteLine(">> {0}", reply);
            return reply.ToString();
        }
    }

    // voiceid and channelid of the extension, from channelparam
    static int[] FindChannel(string ext)
    {
        using (OdbcConnection conn = new OdbcConnection(mConnectionString))
        using (OdbcCommand cmd = new OdbcCommand("SELECT voiceid, channelid FROM channelparam WHERE extension = ? ORDER BY voiceid, channelid", conn))
        {
            cmd.Parameters.AddWithValue("@ext", ext);
            conn.Open();
            using (OdbcDataReader reader = cmd.ExecuteReader())
                return reader.Read() ? new[] { Convert.ToInt32(reader[0]), Convert.ToInt32(reader[1]) } : null;
        }
    }

    static void SaveRecord(string ext, Dictionary<string, string> call)
    {
        using (OdbcConnection conn = new OdbcConnection(mConnectionString))
        using (OdbcCommand cmd = new OdbcCommand("INSERT INTO RECORDORIGINALDATA (recordreference, startrecordtime, stoprecordtime, extension, channelid, direction, callerid, calledid, agentid, inserttime) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, NOW())", conn))
        {
            foreach (string key in new[] { "refno", "startrecordtime", "stoprecordtime" })
                cmd.Parameters.AddWithValue("@" + key, call[key]);
            cmd.Parameters.AddWithValue("@ext", ext);
            cmd.Parameters.AddWithValue("@chan", int.Parse(call["chan"]));
            foreach (string key in new[] { "callin", "callerid", "calledid", "agentid" })
                cmd.Parameters.AddWithValue("@" + key, call[key]);
            conn.Open();
            cmd.ExecuteNonQuery();
        }
    }
}
