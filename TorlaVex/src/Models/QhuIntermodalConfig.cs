/*
 * Pairs a string app id with a numeric Qid in a settable record.
 */
namespace TorlaVex.Models;

public record QhuIntermodalConfig
{
    public string AppId { get; set; }
    public long Qid { get; set; }
}
