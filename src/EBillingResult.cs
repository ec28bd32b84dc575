/// <summary>
/// Four outcomes of a billing attempt; NONE is the default zero value.
/// </summary>
public enum EBillingResult
{
    NONE,
    SUCCESS,
    CANCELLED,
    FAILED
}
