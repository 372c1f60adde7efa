namespace QuickTransferLibV2.Backup
{
    /// <summary>
    /// 服务器回应的结果码(RC)
    /// </summary>
    public enum ErrCodeEnum
    {
        Success = 0,
    }
}
