namespace Synetors.Reports.Engine
{
    using System;
    using System.IO;
    using Synetors.Reports.Expressions;

    /// <summary>
    /// Keeps the values of one report session by module, key and index, and its on/off flags.
    /// </summary>
    internal interface IReportStorage : IDisposable
    {
        void TurnOn(String key);
        Boolean IsTurnedOn(String key);
        void Save<T>(String moduleName, String key, T value);
        void Save<T>(String moduleName, String key, Int32 index, T value);
        void Save<T>(String moduleName, String key, T value, ISerializer<T> serializer);
        void Save<T>(String moduleName, String key, Int32 index, T value, ISerializer<T> serializer);
        T Restore<T>(String moduleName, String key);
        T Restore<T>(String moduleName, String key, Int32 index);
        T Restore<T>(String moduleName, String key, ISerializer<T> serializer);
        T Restore<T>(String moduleName, String key, Int32 index, ISerializer<T> serializer);
        void CleanupCurrentSession();
    }

    /// <summary>
    /// Writes a value to a stream and reads it back.
    /// </summary>
    internal interface ISerializer<T>
    {
        void Serialize(Stream stream, T value);
        T Deserialize(Stream stream);
    }

    internal interface ISerializedDataSourcesManager
    {
        void AddDataSource(Guid dataSourceId, byte[] serializedDataSource);
        byte[] GetDataSource(Guid dataSourceId);
    }

    internal interface ISortDataRequirement
    {
        Expression Expression { get; }
        bool IsDesc { get; }
    }

    /// <summary>
    /// The cancellation of a report session, kept as a flag in the session's storage so that
    /// every part of the session that holds the storage sees it.
    /// </summary>
    internal class CancelationStatus
    {
        private const string CanceledFlag = "CANCELED";

        private readonly IReportStorage _storage;

        public CancelationStatus(IReportStorage storage)
        {
            DataContract.NotNull(storage, "storage");
            _storage = storage;
        }

        public bool IsCanceled
        {
            get { return _storage.IsTurnedOn(CanceledFlag); }
        }

        public void Cancel()
        {
            _storage.TurnOn(CanceledFlag);
        }
    }

    internal class FragmentAvailableEventArgs : EventArgs
    {
        public FragmentAvailableEventArgs(int fragmentNumber, bool lastFragment, Exception error)
        {
            this.FragmentNumber = fragmentNumber;
            this.LastFragment = lastFragment;
            this.Error = error;
        }

        public int FragmentNumber { get; private set; }

        public bool LastFragment { get; private set; }

        public Exception Error { get; private set; }
    }
}

namespace Synetors.Reports
{
    /// <summary>
    /// An area in pixels given by its edges; Width and Height follow from them (setting Height
    /// moves the bottom edge).
    /// </summary>
    internal struct Rectangle
    {
        public double Left { get; set; }

        public double Top { get; set; }

        public double Right { get; set; }

        public double Bottom { get; set; }

        public double Width
        {
            get { return this.Right - this.Left; }
            set { this.Right = this.Left + value; }
        }

        public double Height
        {
            get { return this.Bottom - this.Top; }
            set { this.Bottom = this.Top + value; }
        }

        public void ResizeBy(double width, double height)
        {
            this.Right += width;
            this.Bottom += height;
        }

        public bool Overlaps(Rectangle other)
        {
            return this.Left < other.Right && other.Left < this.Right && this.Top < other.Bottom && other.Top < this.Bottom;
        }
    }
}

namespace Synetors.Reports.Engine
{
    /// <summary>
    /// How far a processor got with its item. The engine's parts name the states in several
    /// ways: not started; suspended (the item goes on in the next fragment, so the builder asks
    /// for it again); complete; blocked, which no processor of the engine sets.
    /// </summary>
    internal enum ProcessingStatus
    {
        None = 0,
        NotProcessedYet = None,
        NotReady = None,
        Suspended = 1,
        BeingProcessed = Suspended,
        Complete = 2,
        Processed = Complete,
        Finished = Complete,
        Done = Complete,
        Ready = Complete,
        FINISHED = Complete,
        BLOCKED = 3,
    }
}
