/*
 * String constants naming events and their steps. Group event names carry an e_ prefix, while step
 * and standalone names do not. The last group mixes snake_case values with camelCase ones such as
 * pptCompress.
 */
namespace ViewModule.Const;

public class EventNameConst
{
    // 文件上传
    public const string FileUCp = "e_file_ucp";
    /// <summary>
    /// Of the three grouped events, only the upload group has a cancel step.
    /// </summary>
    public const string StepFileUcpSelect = "file_ucp_select";
    public const string StepFileUcpStart = "file_ucp_start";
    public const string StepFileUcpFinish = "file_ucp_finish";
    public const string StepFileUcpCancel = "file_ucp_cancel";

    // 文件下载
    public const string FileCp = "e_file_cp";
    public const string StepFileCpSelect = "file_cp_select";
    public const string StepFileCpStart = "file_cp_start";
    public const string StepFileCpFinish = "file_cp_finish";

    // 图片 
    public const string ImageCp = "e_img_cp";
    public const string ImageCpSelect = "img_cp_select";
    public const string ImageCpStart = "img_cp_start";
    public const string ImageCpFinish = "img_cp_finish";

    /// <summary>
    /// Standalone names outside the three groups; ImageCompressFinish spells out "image" where the
    /// image group uses "img".
    /// </summary>
    public const string ImageCompressFunc = "img_compress_func";
    public const string ImageCompressFinish = "image_compress_finish";
    public const string DecompressFinish = "decompress_finish";
    public const string CompressFinish = "compress_finish";
    public const string Compress = "compress";
    public const string DeCompress = "decompress";
    public const string DeCompressTo = "decompress_to";
    public const string Preview = "file_preview";
    public const string PptCompress = "pptCompress";
    public const string VideoCompress = "videoCompress";
    public const string PictureCompress = "pictureCompress";
    public const string IdentityCompress = "identityCompress";
    public const string DoubleClick = "file_double_click";
}
