/*
 * Owns one TCP connection as a lazily created singleton and exchanges signed frames with a server.
 * Senders wrap a message ID, ClientID and optional data in JSON. encode turns this into a
 * brace-delimited frame of Base64 text plus an MD5 signature, and Update sends queued frames one
 * at a time. Receive callbacks queue raw text under a lock. Update, on the main thread, then
 * rebuilds frames, checks their signatures, decodes them and calls the handler registered for each
 * message ID. Init must run first because it creates the socket and starts connecting.
 */
using System.Net;
using UnityEngine;
using System.Net.Sockets;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

public class NetworkManager : MonoBehaviour
{
    private static NetworkManager _instance;
    /// <summary>
    /// Created on first access as a GameObject named Network that is kept across scene loads, so
    /// all callers share one instance.
    /// </summary>
    public static NetworkManager Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("Network");
                _instance = go.AddComponent<NetworkManager>();
                DontDestroyOnLoad(go);
            }
            return _instance;
        }
    }

    SocketAsyncEventArgs _recvSaea;
    SocketAsyncEventArgs _sendSaea;
    byte[] _sendBuffer;
    Socket _socket;
    /// <summary>
    /// Characters of a frame still being read, so a frame split across several receive chunks is
    /// rebuilt over several Updates.
    /// </summary>
    List<char> _msgChars = new List<char>();
    /// <summary>
    /// Raw text chunks from the receive callback. Every access is under _recvDataLock because that
    /// callback can run off the main thread.
    /// </summary>
    Queue<string> _recvData = new Queue<string>();
    /// <summary>
    /// Frames whose signature checked out, waiting to be decoded and dispatched.
    /// </summary>
    Queue<string> _recvMsg = new Queue<string>();
    Queue<byte[]> _sendData = new Queue<byte[]>();
    object _recvDataLock = new object();
    /// <summary>
    /// False while a send is in flight. Update starts at most one send until processSend sets it
    /// back.
    /// </summary>
    bool _canSend = true;
    MsgParsingState _parsingState = MsgParsingState.StartParsing;
    Dictionary<int, Action<string>> _msgHandler = new Dictionary<int, Action<string>>();

    /// <summary>
    /// Appended to the Base64 text before hashing, both when sending and when verifying, so both
    /// ends must use the same value.
    /// </summary>
    string _secretKey = "SECRET_KEY_PLACEHOLDER";
    IPEndPoint _serverEndPoint;
    bool _connected = false;
    /// <summary>
    /// Frame reader state: outside a frame, inside one, or just closed one.
    /// </summary>
    public enum MsgParsingState
    {
        StartParsing = 0,
        Parsing = 1,
        ParseEnd = 2
    }
    /// <summary>
    /// Sent as uid in every envelope built by SendMsg.
    /// </summary>
    public int ClientID { set; get; }

    void Update()
    {
        string recvData = null;
        lock (_recvDataLock)
        {
            while (_recvData.Count > 0)
            {
                // Concatenating onto null yields the chunk itself, so recvData stays null only
                // when nothing arrived.
                recvData += _recvData.Dequeue();
            }
        }

        if (recvData != null)
        {
            for (int i = 0; i < recvData.Length; ++i)
            {
                if (_parsingState == MsgParsingState.StartParsing)
                {
                    // Characters outside braces are skipped.
                    if (recvData[i] == '{')
                    {
                        _parsingState = MsgParsingState.Parsing;
                    }
                }
                else if (_parsingState == MsgParsingState.Parsing)
                {
                    if (recvData[i] == '}')
                    {
                        _parsingState = MsgParsingState.ParseEnd;
                        string msg = new string(_msgChars.ToArray());
                        // The last 32 characters are the hex MD5 signature from GetMd5Hash. A
                        // shorter frame is cleared without being logged or queued. Example: an
                        // opening brace, Base64 text B, 32 hex digits and a closing brace leave B
                        // as msg.
                        if (msg.Length >= 32)
                        {
                            string sign = msg.Substring(msg.Length - 32);
                            msg = msg.Substring(0, msg.Length - 32);
                            if (verifySign(msg, sign))
                            {
                                _recvMsg.Enqueue(msg);
                            }
                            else
                            {
                                Debug.LogError("drop message with invalid sign");
                            }
                        }
                        _msgChars.Clear();
                        _parsingState = MsgParsingState.StartParsing;
                    }
                    else
                    {
                        _msgChars.Add(recvData[i]);
                    }
                }

            }
        }

        // Each frame is Base64-decoded to UTF-8 JSON and routed by its mid field. The handler
        // receives the whole JSON text, and frames with no registered handler are dropped.
        while (_recvMsg.Count > 0)
        {
            string msg = _recvMsg.Dequeue();
            byte[] bytes = Convert.FromBase64String(msg);
            string deMsg = Encoding.UTF8.GetString(bytes);
            JObject jo = JObject.Parse(deMsg);
            int msgID = Int32.Parse(jo["mid"].ToString());
            if (_msgHandler.ContainsKey(msgID))
            {
                _msgHandler[msgID](deMsg);
            }
        }

        // Sending starts only after processConnect has reported success.
        if (_connected)
        {
            if (_sendData.Count > 0 && _canSend)
            {
                byte[] msg = _sendData.Dequeue();
                // The queued array becomes the send buffer in place of the 512-byte one set in
                // Init.
                _sendSaea.SetBuffer(msg, 0, msg.Length);
                _sendSaea.RemoteEndPoint = _serverEndPoint;
                _canSend = false;
                // SendAsync returns false when it finished synchronously. Completed is then not
                // raised, so processSend runs here instead.
                if (!_socket.SendAsync(_sendSaea))
                {
                    processSend(_sendSaea);
                }
            }
        }
    }

    void OnApplicationQuit()
    {
        Close();
    }

    /// <summary>
    /// Creates the IPv4 TCP socket and the reusable send args, then connects right away. Close,
    /// Connect and sending all need this to have run.
    /// </summary>
    public void Init(IPAddress iPAddress, int port, IPAddress serverAddress, int serverPort)
    {
        _socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        _serverEndPoint = new IPEndPoint(serverAddress, serverPort);
        _sendSaea = new SocketAsyncEventArgs();
        _sendSaea.Completed += IO_Completed;
        _sendSaea.RemoteEndPoint = _serverEndPoint;
        _sendBuffer = new byte[512];
        _sendSaea.SetBuffer(_sendBuffer, 0, _sendBuffer.Length);
        Connect();
    }

    /// <summary>
    /// Registers the one callback for this ID, replacing any earlier one.
    /// </summary>
    public void AddMsgHandler(int msgID, Action<string> callback)
    {
        _msgHandler[msgID] = callback;
    }

    public void RemoveMsgHandler(int msgID)
    {
        Debug.Log("remove msg handler: " + msgID);
        _msgHandler.Remove(msgID);
    }

    public void Close()
    {
        _connected = false;
        _socket.Close();
    }

    /// <summary>
    /// Follows the same synchronous-completion rule as SendAsync: a false return means onConnected
    /// will not fire.
    /// </summary>
    public void Connect()
    {
        SocketAsyncEventArgs connectArgs = new SocketAsyncEventArgs();
        connectArgs.RemoteEndPoint = _serverEndPoint;
        connectArgs.Completed += onConnected;
        if (!_socket.ConnectAsync(connectArgs))
        {
            processConnect(connectArgs);
        }
    }

    /// <summary>
    /// Reads up to 255 bytes per receive. processReceive re-arms the same args, so this runs once
    /// per connection.
    /// </summary>
    public void StartReceive(SocketAsyncEventArgs e)
    {
        byte[] data = new byte[255];
        e.SetBuffer(data, 0, data.Length);
        e.Completed += IO_Completed;
        if (!_socket.ReceiveAsync(e))
        {
            processReceive(e);
        }
    }

    /// <summary>
    /// Signs and queues the text as it is, without the uid and mid envelope.
    /// </summary>
    public void SendClientMsg(string msg)
    {
        var encodeMsg = encode(msg);
        Debug.Log("send client is: " + encodeMsg);
        byte[] msgBytes = Encoding.UTF8.GetBytes(encodeMsg);
        _sendData.Enqueue(msgBytes);
    }

    /// <summary>
    /// Puts msg under data as a JSON string, so the receiver sees it quoted rather than as nested
    /// JSON.
    /// </summary>
    public void SendMsg(int msgID, string msg)
    {
        JObject jo = new JObject(
            new JProperty("uid", ClientID),
            new JProperty("mid", msgID),
            new JProperty("data", msg)
        );

        var uMsg = jo.ToString();

        Debug.Log("send client is: " + uMsg);
        var encodeMsg = encode(uMsg);
        Debug.Log("send client is: " + encodeMsg);
        byte[] msgBytes = Encoding.UTF8.GetBytes(encodeMsg);
        _sendData.Enqueue(msgBytes);
    }

    /// <summary>
    /// Here data is a nested JSON object rather than a string.
    /// </summary>
    public void SendMsg(int msgID, JObject msg)
    {
        JObject jo = new JObject(
            new JProperty("uid", ClientID),
            new JProperty("mid", msgID),
            new JProperty("data", msg)
        );

        var uMsg = jo.ToString();

        var encodeMsg = encode(uMsg);
        byte[] msgBytes = Encoding.UTF8.GetBytes(encodeMsg);
        _sendData.Enqueue(msgBytes);
    }

    /// <summary>
    /// Envelope with uid and mid only, and no data field.
    /// </summary>
    public void SendMsg(int msgID)
    {
        JObject jo = new JObject(
            new JProperty("uid", ClientID),
            new JProperty("mid", msgID)
        );

        var uMsg = jo.ToString();

        var encodeMsg = encode(uMsg);
        byte[] msgBytes = Encoding.UTF8.GetBytes(encodeMsg);
        _sendData.Enqueue(msgBytes);
    }
    
    void onConnected(object sender, SocketAsyncEventArgs e)
    {
        processConnect(e);
    }

    /// <summary>
    /// On failure it only logs, and _connected stays false, so Update never sends. On success the
    /// socket goes into UserToken, where processReceive reads it back.
    /// </summary>
    void processConnect(SocketAsyncEventArgs e)
    {
        _connected = e.SocketError == SocketError.Success;
        if (!_connected)
        {
            Debug.LogError("connect failed: " + e.SocketError);
            return;
        }
        SocketAsyncEventArgs recvEventArgs = new SocketAsyncEventArgs();
        recvEventArgs.UserToken = _socket;
        StartReceive(recvEventArgs);
    }

    /// <summary>
    /// Shared Completed handler for the send and receive args, dispatched by the operation that
    /// just finished.
    /// </summary>
    void IO_Completed(object sender, SocketAsyncEventArgs e)
    {
        switch (e.LastOperation)
        {
            case SocketAsyncOperation.Receive:
                processReceive(e);
                break;
            case SocketAsyncOperation.Send:
                processSend(e);
                break;
            default:
                throw new ArgumentException("The last operation completed on the socket was not a receive or send");
        }
    }

    /// <summary>
    /// Only re-enables sending; the result of the send is not examined.
    /// </summary>
    void processSend(SocketAsyncEventArgs ev)
    {
        _canSend = true;
    }

    /// <summary>
    /// Zero bytes means the peer closed or the receive failed, and the socket is closed. Otherwise
    /// only the received bytes are copied, decoded and queued, and the next receive starts on the
    /// same args.
    /// </summary>
    void processReceive(SocketAsyncEventArgs ev)
    {

        try
        {
            if (ev.BytesTransferred > 0)
            {

                Socket socket = (Socket)ev.UserToken;


                byte[] dataBuf = new byte[ev.BytesTransferred];
                Array.Copy(ev.Buffer, ev.Offset, dataBuf, 0, dataBuf.Length);
                lock (_recvDataLock)
                {
                    _recvData.Enqueue(Encoding.UTF8.GetString(dataBuf));
                }

                if (!socket.ReceiveAsync(ev))
                {
                    processReceive(ev);
                }
            }
            else
            {
                Debug.LogError("processReceive error: " + ev.SocketError);
                Close();
            }
        }
        catch (Exception e)
        {
            Debug.LogError(string.Format("processReceive failed: {0}", e.ToString()));
            Close();
        }
    }

    /// <summary>
    /// Builds a frame from an opening brace, the Base64 of the UTF-8 JSON, 32 hex MD5 digits of the
    /// Base64 plus key, and a closing brace. Base64 and hex contain no braces, so Update's brace
    /// scan finds the frame edges.
    /// </summary>
    private string encode(string json)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(json);
        string base64 = Convert.ToBase64String(bytes);
        string md5Str = base64 + _secretKey;
        string hash = String.Empty;
        using (MD5 md5Hash = MD5.Create())
        {
            hash = GetMd5Hash(md5Hash, md5Str);
        }
        return "{" + base64 + hash + "}";
    }

    /// <summary>
    /// Recomputes the hash over the received Base64 plus key and compares it with the received 32
    /// characters.
    /// </summary>
    private bool verifySign(string base64, string hash)
    {
        using (MD5 md5Hash = MD5.Create())
        {
            return VerifyMd5Hash(md5Hash, base64 + _secretKey, hash);
        }
    }
    
    /// <summary>
    /// The 16-byte digest becomes 32 lowercase hex digits, which is why Update slices off exactly
    /// 32 characters.
    /// </summary>
    public static string GetMd5Hash(MD5 md5Hash,string input)
    {
        byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));

        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < data.Length; i++)
        {
            sb.Append(data[i].ToString("x2"));
        }
        return sb.ToString();
    }

    /// <summary>
    /// The comparison ignores case, so an uppercase hex signature also matches.
    /// </summary>
    public static bool VerifyMd5Hash(MD5 md5Hash, string input, string hash)
    {
        string hashOfInput = GetMd5Hash(md5Hash, input);
        StringComparer comparer = StringComparer.OrdinalIgnoreCase;
        if (comparer.Compare(hashOfInput, hash) == 0)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
}
