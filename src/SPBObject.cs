using System;

/// <summary>
/// Plain property bag for one device object; nothing here checks that Parent, Ancestors or Children
/// agree with each other.
/// </summary>
public class SPBObject
{
    public int ID { get; set; }
    public int Parent { get; set; }
    public int[] Ancestors { get; set; }
    public int[] Children { get; set; }
    public int[] ExportedDomains { get; set; }
    public string ClassProperties { get; set; }
    public string csName { get; set; }
    public string Device { get; set; }
    public string Domain { get; set; }
    public string IndexProperty { get; set; }
    public int IndexType { get; set; }
    public int ChildrenCount { get; set; }
    public DateTime LastDataChange { get; set; }
    public DateTime LastMetadataChange { get; set; }
    public bool MetadataExists { get; set; }
    public string MetadataLabel { get; set; }
    public bool NSAuthorized { get; set; }
    public bool LocalToken { get; set; }
    public bool RemoteToken { get; set; }
    public UInt64 Owner { get; set; }
    public string ProgID { get; set; }
    public string ServerAddress { get; set; }
    public string ServerLocation { get; set; }
    /// <summary>
    /// SpaceTotal and SpaceUsed are unsigned, so a difference where SpaceUsed exceeds SpaceTotal
    /// wraps instead of going negative.
    /// </summary>
    public UInt32 SpaceTotal { get; set; }
    public UInt32 SpaceUsed { get; set; }
    public UInt64 StorageOption { get; set; }
    public string Type { get; set; }
    // GIS Info
    public string Siteid { get; set; }
    public string Installid { get; set; }
    public string Addr { get; set; }
}
