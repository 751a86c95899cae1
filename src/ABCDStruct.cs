/// <summary>
/// Holds four unsigned 32-bit words, A, B, C and D, as plain public fields.
/// </summary>
internal struct ABCDStruct
{
    public uint A;
    public uint B;
    public uint C;
    public uint D;
}
