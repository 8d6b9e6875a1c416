//------------------------------------------------------------------------------
// 服务器下发的一张数据表（ClientResponse.table_dom_data）
//   table_name : 表名
//   updt_type  : 0/1 全量数据（0-登录或被动同步 1-主动请求同步），其他值为增量数据，合并到已有的表中（JSONObject.Merge）
//   dom_type   : 0 二进制json（JSONObject 二进制格式） 1 json文本 2 原始字节（DataTable.m_byte_data）
//   dom_data   : 表数据
//   seq        : 数据流水号
//------------------------------------------------------------------------------

namespace client_netio_protocol
{
  using ProtoBuf;
  using System;
  using System.ComponentModel;

  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"TableDomData")]
  public partial class TableDomData : global::ProtoBuf.IExtensible
  {
    /// <summary>
    /// Leaves every field at its default; protobuf-net fills them while reading.
    /// </summary>
    public TableDomData() {}
    
    private string _table_name;
    /// <summary>
    /// IsRequired makes the field always written, even when it holds its default.
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"table_name", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string table_name
    {
      get { return _table_name; }
      set { _table_name = value; }
    }
    private int _updt_type;
    /// <summary>
    /// TwosComplement writes a plain varint, so a negative updt_type takes ten bytes on the wire.
    /// </summary>
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"updt_type", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int updt_type
    {
      get { return _updt_type; }
      set { _updt_type = value; }
    }
    private int _dom_type;
    [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"dom_type", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int dom_type
    {
      get { return _dom_type; }
      set { _dom_type = value; }
    }
    private byte[] _dom_data;
    [global::ProtoBuf.ProtoMember(4, IsRequired = true, Name=@"dom_data", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public byte[] dom_data
    {
      get { return _dom_data; }
      set { _dom_data = value; }
    }
    /// <summary>
    /// Optional: with DefaultValue zero, protobuf-net leaves seq out when it is 0, and a message
    /// without it reads back as 0.
    /// </summary>
    private uint _seq = default(uint);
    [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name=@"seq", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(uint))]
    public uint seq
    {
      get { return _seq; }
      set { _seq = value; }
    }
    /// <summary>
    /// Keeps fields this contract does not know, so they survive a read and re-write.
    /// </summary>
    private global::ProtoBuf.IExtension extensionObject;
    /// <summary>
    /// Creates the extension store only when createIfMissing is true.
    /// </summary>
    IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
}
