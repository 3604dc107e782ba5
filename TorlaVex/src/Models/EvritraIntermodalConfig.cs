/*
 * Groups numeric app and merchant ids with a public and private key string.
 */
namespace TorlaVex.Models;

public record EvritraIntermodalConfig
{
    public long AppId { get; set; }
    public long MchId { get; set; }
    public string PublicKey { get; set; }
    public string PrivateKey { get; set; }
}
