// Stand-in for a PRIRORA Dante device on the stand-in network (StandInNetwork.cs), as the ConMon
// server reaches it: a small device model, not the device's firmware. The device takes the control
// messages of its ConMon vendor id in the vendor (WelveZo) protocol: big-endian 32-bit words, a head
// of protocol version (major << 16 | minor), the device contract version from protocol 1.0 on,
// multi-part id, total and index and the op code (set 1, get 2, update 3), then one block per
// parameter: id, a legacy word in protocol 0.1, size in words, checksum, and the size words (a
// channel word first for a parameter addressed per channel, then the value). The device answers in
// protocol 1.4 with the contract version a test sets (none, 0.0, unless it sets one), by a control message to the client that sent
// the request:
//  - get of bulk status (parameter 0): an update with the bulk status marker, then the state of every
//    parameter it holds (after the marker a block head is id and size only); a get of other
//    parameters: an update of those it holds;
//  - set: each parameter of its component list stored and echoed as an update (each value followed by
//    its result code, 0 = ok); the list holds device protect (18), set false at first, the serial data
//    stream (32) and every parameter a test sets; other parameters are left alone;
//  - the owner (27) of each ownership domain: a set of a domain's owner (the domain's three words, id,
//    index and tier, then the owner's eleven: id upper and lower word, 32 name bytes four a word, and
//    level) is stored and echoed like the others, and the owners held are part of its bulk status;
//  - serial data (parameter 32, one byte a word) goes to its serial port: frames of start byte 0xFF,
//    code, payload length, payload and a checksum (the byte sum of code, length and payload). It
//    answers a frame with a frame of the same code echoing its payload (the setup commands' values are
//    checked that way), except the save command (12), answered with programming done (14) and no
//    payload; it counts the pages (code 11) since the start command (10). Its serial answers go to the
//    sender as updates of parameter 32, like its other answers. A test can make it stop answering
//    serial data.
// Not modelled: multi-part requests, ownership rules (any owner may be set), the vendor protocol's
// error results, a device's own parameter changes, firmware being written.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

/// <summary>A device on the stand-in network (the stand-in's own test-facing type).</summary>
public sealed unsafe partial class StandInDevice
{
    const uint OpSet = 1, OpGet = 2, OpUpdate = 3;
    const uint BulkStatus = 0, DeviceProtect = 18, OwnerParameter = 27, SerialData = 32;
    /// <summary>The protocol version the device speaks: 1.4.</summary>
    const uint ProtocolWord = 1u << 16 | 4;
    const byte StartCode = 0xFF, StartDownload = 10, SendBlock = 11, SaveDownload = 12, ProgramDone = 14;

    static int s_lastDeviceNumber;

    /// <summary>Parameter values by (id, channel); channel null for a parameter not addressed per channel.</summary>
    readonly Dictionary<uint, SortedDictionary<uint, uint>> m_channelValues = new Dictionary<uint, SortedDictionary<uint, uint>>();
    readonly Dictionary<uint, uint> m_values = new Dictionary<uint, uint>();
    /// <summary>The owner words of each ownership domain, by the domain's words (id, index, tier).</summary>
    readonly Dictionary<Tuple<uint, uint, uint>, uint[]> m_owners = new Dictionary<Tuple<uint, uint, uint>, uint[]>();
    readonly List<byte> m_serialInput = new List<byte>();

    internal StandInDevice(string name, string defaultName, byte[] vendorId, byte[] manufacturerId, byte[] modelId)
    {
        if (name == null) throw new ArgumentNullException("name");
        Name = name;
        DefaultName = defaultName;
        VendorId = Id(vendorId);
        ManufacturerId = Id(manufacturerId);
        ModelId = Id(modelId);
        // An EUI-64 made from a locally administered MAC address numbered by the stand-in.
        int number = System.Threading.Interlocked.Increment(ref s_lastDeviceNumber);
        DeviceId = new byte[] { 0x02, 0x00, 0x00, 0xFF, 0xFE, (byte)(number >> 16), (byte)(number >> 8), (byte)number };
        Handle = Marshal.AllocHGlobal(8);
        NameText = Marshal.StringToHGlobalAnsi(name);
        DefaultNameText = defaultName == null ? IntPtr.Zero : Marshal.StringToHGlobalAnsi(defaultName);
        VendorIdBlock = Block(VendorId);
        ManufacturerIdBlock = Block(ManufacturerId);
        ModelIdBlock = Block(ModelId);
        Instance = (dante_instance_id*)Marshal.AllocHGlobal(sizeof(dante_instance_id));
        for (int i = 0; i < 8; i++) Instance->device_id.data[i] = DeviceId[i];
        Instance->process_id = 0;
        m_values[DeviceProtect] = 0;
    }

    public string Name { get; private set; }
    public string DefaultName { get; }
    public byte[] VendorId { get; }
    public byte[] ManufacturerId { get; }
    public byte[] ModelId { get; }
    /// <summary>The Dante device id of the device's instance id (process id 0).</summary>
    public byte[] DeviceId { get; }

    /// <summary>The device contract version the device reports (major.minor); none (0.0) unless a test sets one.</summary>
    public Version ContractVersion { get; set; } = new Version(0, 0);

    /// <summary>The pages the device answers after a start command; it takes later serial data without answering it.</summary>
    public int AnsweredPages { get; set; } = int.MaxValue;

    /// <summary>True once device protect has been set on.</summary>
    public bool IsProtected { get { lock (this) return m_values[DeviceProtect] != 0; } }

    /// <summary>The program data pages received since the last start command.</summary>
    public int PagesReceived { get; private set; }

    /// <summary>True once the save command has followed a start command.</summary>
    public bool ProgrammingDone { get; private set; }

    /// <summary>Sets a parameter's value word (a channel for one addressed per channel); it joins the component list.</summary>
    public void SetParameter(uint parameterId, uint value, uint? channel = null)
    {
        lock (this) Store(parameterId, channel, value);
    }

    /// <summary>A parameter's value word, or null when the device holds none.</summary>
    public uint? GetParameter(uint parameterId, uint? channel = null)
    {
        lock (this)
        {
            if (channel == null) return m_values.TryGetValue(parameterId, out var value) ? value : (uint?)null;
            return m_channelValues.TryGetValue(parameterId, out var values) && values.TryGetValue(channel.Value, out var channelValue) ? channelValue : (uint?)null;
        }
    }

    /// <summary>Makes the device report an owner (id, name of up to 32 ASCII bytes, level) of an ownership domain.</summary>
    public void SetOwner(uint domain, uint index, uint tier, ulong ownerId, string ownerName, uint level = 0)
    {
        var name = new byte[32];
        System.Text.Encoding.ASCII.GetBytes(ownerName, 0, Math.Min(32, ownerName.Length), name, 0);
        var words = new List<uint> { (uint)(ownerId >> 32), (uint)ownerId };
        for (int i = 0; i < 32; i += 4) words.Add((uint)(name[i] << 24 | name[i + 1] << 16 | name[i + 2] << 8 | name[i + 3]));
        words.Add(level);
        lock (this) m_owners[Tuple.Create(domain, index, tier)] = words.ToArray();
    }

    /// <summary>The name of the owner the device holds for an ownership domain, or null when it holds none.</summary>
    public string GetOwnerName(uint domain, uint index, uint tier)
    {
        uint[] words;
        lock (this) if (!m_owners.TryGetValue(Tuple.Create(domain, index, tier), out words)) return null;
        var name = words.Skip(2).Take(8).SelectMany(word => new[] { (byte)(word >> 24), (byte)(word >> 16), (byte)(word >> 8), (byte)word });
        return System.Text.Encoding.ASCII.GetString(name.TakeWhile(b => b != 0).ToArray());
    }

    internal IntPtr Handle { get; }
    internal IntPtr NameText { get; private set; }
    internal IntPtr DefaultNameText { get; }
    internal IntPtr VendorIdBlock { get; }
    internal IntPtr ManufacturerIdBlock { get; }
    internal IntPtr ModelIdBlock { get; }
    internal dante_instance_id* Instance { get; }

    static byte[] Id(byte[] id)
    {
        var bytes = new byte[8];
        if (id != null) Array.Copy(id, bytes, Math.Min(8, id.Length));
        return bytes;
    }

    static IntPtr Block(byte[] bytes)
    {
        IntPtr block = Marshal.AllocHGlobal(bytes.Length);
        Marshal.Copy(bytes, 0, block, bytes.Length);
        return block;
    }

    void Store(uint parameterId, uint? channel, uint value)
    {
        if (channel == null)
        {
            m_values[parameterId] = value;
            return;
        }
        if (!m_channelValues.TryGetValue(parameterId, out var values)) m_channelValues[parameterId] = values = new SortedDictionary<uint, uint>();
        values[channel.Value] = value;
    }

    /// <summary>
    /// Takes a control message sent to the device; answers, serial ones too, go to the sender (reply).
    /// Messages of another vendor are ignored.
    /// </summary>
    internal void HandleControlMessage(byte[] vendorId, byte[] body, Action<byte[]> reply)
    {
        if (!vendorId.SequenceEqual(VendorId) || body.Length < 20) return;
        uint[] words = Enumerable.Range(0, body.Length / 4).Select(i => (uint)(body[4 * i] << 24 | body[4 * i + 1] << 16 | body[4 * i + 2] << 8 | body[4 * i + 3])).ToArray();
        uint protocol = words[0];
        if (protocol >> 16 > 1) return;
        int index = protocol >> 16 >= 1 ? 2 : 1;
        bool legacy = protocol == 1u;
        index += 3;
        uint opCode = words[index++];
        var requested = new List<uint>();
        var echoed = new List<uint>();
        lock (this)
        {
            while (index + (legacy ? 4 : 3) <= words.Length)
            {
                uint parameterId = words[index++];
                if (legacy) index++;
                uint size = words[index++], checksum = words[index++];
                if (index + size > words.Length) break;
                var block = new ArraySegment<uint>(words, index, (int)size).ToArray();
                index += (int)size;
                if (Checksum(block) != checksum) continue;
                if (opCode == OpGet) requested.Add(parameterId);
                else if (opCode == OpSet && parameterId == SerialData) ReceiveSerial(block, reply);
                else if (opCode == OpSet && Set(parameterId, block)) echoed.Add(parameterId);
            }
            if (requested.Contains(BulkStatus)) reply(Update(new uint[0], true));
            else if (requested.Count > 0) reply(Update(requested.ToArray(), false));
            if (echoed.Count > 0) reply(Update(echoed.ToArray(), false));
        }
    }

    /// <summary>Stores the values of a set block of a parameter in the component list.</summary>
    bool Set(uint parameterId, uint[] block)
    {
        if (parameterId == OwnerParameter)
        {
            for (int i = 0; i + 14 <= block.Length; i += 14) m_owners[Tuple.Create(block[i], block[i + 1], block[i + 2])] = block.Skip(i + 3).Take(11).ToArray();
            return true;
        }
        if (m_channelValues.ContainsKey(parameterId))
        {
            for (int i = 0; i + 1 < block.Length; i += 2) Store(parameterId, block[i], block[i + 1]);
            return true;
        }
        if (!m_values.ContainsKey(parameterId) || block.Length < 1) return false;
        m_values[parameterId] = block[0];
        return true;
    }

    /// <summary>The words of a parameter's values, each followed by its result code (ok).</summary>
    IEnumerable<uint> ValueWords(uint parameterId)
    {
        if (parameterId == OwnerParameter) return m_owners.SelectMany(pair => new[] { pair.Key.Item1, pair.Key.Item2, pair.Key.Item3 }.Concat(pair.Value).Concat(new[] { 0u }));
        if (m_channelValues.TryGetValue(parameterId, out var values)) return values.SelectMany(pair => new[] { pair.Key, pair.Value, 0u });
        return m_values.TryGetValue(parameterId, out var value) ? new[] { value, 0u } : new uint[0];
    }

    /// <summary>An update message of the given parameters, or (bulk status) of the marker and every parameter held.</summary>
    byte[] Update(uint[] parameterIds, bool bulkStatus)
    {
        var words = new List<uint> { ProtocolWord, (uint)ContractVersion.Major << 16 | (uint)ContractVersion.Minor, 0, 0, 0, OpUpdate };
        if (bulkStatus)
        {
            words.AddRange(new uint[] { BulkStatus, 0, 0, 0 });
            foreach (uint parameterId in m_values.Keys.Concat(m_channelValues.Keys).Concat(m_owners.Count > 0 ? new[] { OwnerParameter } : new uint[0]).ToArray())
            {
                var values = ValueWords(parameterId).ToArray();
                words.Add(parameterId);
                words.Add((uint)values.Length);
                words.AddRange(values);
            }
        }
        foreach (uint parameterId in parameterIds) words.AddRange(Block(parameterId, ValueWords(parameterId).ToArray()));
        return Bytes(words);
    }

    static IEnumerable<uint> Block(uint parameterId, uint[] values)
    {
        return new[] { parameterId, 0u, (uint)values.Length, Checksum(values) }.Concat(values);
    }

    static byte[] Bytes(IEnumerable<uint> words)
    {
        return words.SelectMany(word => new[] { (byte)(word >> 24), (byte)(word >> 16), (byte)(word >> 8), (byte)word }).ToArray();
    }

    /// <summary>The vendor protocol's checksum: rotate right one bit, add the word.</summary>
    static uint Checksum(IEnumerable<uint> words)
    {
        uint checksum = 0;
        foreach (uint word in words) checksum = (checksum >> 1 | checksum << 31) + word;
        return checksum;
    }

    /// <summary>Takes serial bytes into the serial port and answers each whole frame.</summary>
    void ReceiveSerial(uint[] block, Action<byte[]> reply)
    {
        m_serialInput.AddRange(block.Select(word => (byte)word));
        while (true)
        {
            int start = m_serialInput.IndexOf(StartCode);
            if (start < 0) { m_serialInput.Clear(); return; }
            m_serialInput.RemoveRange(0, start);
            if (m_serialInput.Count < 3 || m_serialInput.Count < 4 + m_serialInput[2]) return;
            byte code = m_serialInput[1], length = m_serialInput[2];
            byte sum = (byte)m_serialInput.Skip(1).Take(2 + length).Sum(b => b);
            bool whole = sum == m_serialInput[3 + length];
            byte[] payload = m_serialInput.Skip(3).Take(length).ToArray();
            m_serialInput.RemoveRange(0, 4 + length);
            if (whole) Answer(code, payload, reply);
        }
    }

    void Answer(byte code, byte[] payload, Action<byte[]> reply)
    {
        byte answer = code;
        if (code == StartDownload) { PagesReceived = 0; ProgrammingDone = false; }
        else if (code == SendBlock) PagesReceived++;
        else if (code == SaveDownload) { ProgrammingDone = true; answer = ProgramDone; payload = new byte[0]; }
        if (PagesReceived > AnsweredPages) return;
        var frame = new List<uint> { StartCode, answer, (uint)payload.Length };
        frame.AddRange(payload.Select(b => (uint)b));
        frame.Add((byte)(answer + payload.Length + payload.Sum(b => b)));
        frame.Add(0u);
        var words = new List<uint> { ProtocolWord, (uint)ContractVersion.Major << 16 | (uint)ContractVersion.Minor, 0, 0, 0, OpUpdate };
        words.AddRange(Block(SerialData, frame.ToArray()));
        reply(Bytes(words));
    }
}
