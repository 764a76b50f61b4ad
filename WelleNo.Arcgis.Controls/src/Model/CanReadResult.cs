/*
 * Immutable answer to a can-read check on a storage item: whether it can be read, the priority of
 * that read, and the reader to use for it.
 */
namespace WelleNo.Arcgis.Controls.Model
{
    public struct CanReadResult
    {
        //
        // Summary:
        //     获取是否可读。
        public bool CanRead { get; }
        //
        // Summary:
        //     获取读取优先级。
        public StorageItemReadPriority Priority { get; }
        //
        // Summary:
        //     获取个性化读取逻辑。
        public IStorageItemReader Reader { get; }

        // Summary:
        //     初始化新的控制器CanReadResult对象类。
        //
        // Parameters:
        //   canRead:
        //     是否可读。
        //
        //   priority:
        //     读取优先级。
        //
        //   reader:
        //     个性化读取逻辑。
        public CanReadResult(bool canRead, StorageItemReadPriority priority, IStorageItemReader reader)
        {
            // The properties are get-only, so this constructor is the only place they are set;
            // default(CanReadResult) has CanRead false and a null Reader.
            this.CanRead = canRead;
            this.Priority = priority;
            this.Reader = reader;
        }
    }
}
