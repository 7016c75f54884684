using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using System.IO;

namespace DiggGame
{
    /// <summary>
    /// One queued storage request, shared between the posting thread and the worker thread; the
    /// poster polls workDone to learn when the worker has finished with it.
    /// </summary>
    public class SvFileStoreWork
    {
        public STORAGE_WORK typeOfWork;
        /// <summary>
        /// Set by the worker after a read, write or erase, and set at once by StartStreamWorkToFile
        /// when a request is refused, so a poller sees a refused request as done with an empty
        /// result.
        /// </summary>
        public bool workDone;
        public string fileName;
        /// <summary>
        /// For WRITE it holds the bytes to store; for READ and ERASE the worker replaces it with a
        /// new stream holding the result.
        /// </summary>
        public MemoryStream memoryStream;
        /// <summary>
        /// Set during a write to "Hard Drive" or "Memory Unit" from the file path and device size.
        /// </summary>
        public string storingInfo;
        /// <summary>
        /// Called on the worker thread after a write or erase, whether or not the write succeeded.
        /// </summary>
        public FileSaving_Delegate fileSaveEvent;
        public SvFileStoreWork(STORAGE_WORK typeOfWork, string fileName, MemoryStream memoryStream, FileSaving_Delegate fileSaveEvent)
        {
            this.typeOfWork = typeOfWork;
            this.fileName = fileName;
            this.memoryStream = memoryStream;
            this.fileSaveEvent = fileSaveEvent;
            this.workDone = false;
        }
    }

    /// <summary>
    /// Static front end to one background worker that owns the storage device and container; all
    /// state shared with the worker is changed under lockState.
    /// </summary>
    public class SvGameFileStore
    {
        // Thread state stuff
        private static Thread threadWorker = null;
        private static AutoResetEvent eventRunWorkerThread;
        private static bool exitWorkerThread;
        private static object lockState = new object();

        // Thread file stuff
        private static List<SvFileStoreWork> fileStoreWorkList;
        private static StorageDevice storageDevice = null;
        private static StorageContainer storageContainer = null;

        // To signal a closing event if work required must be done
        private static bool exitThreadWhenAllWorkFinished;

        // If serious file errors event pause the game with a message display
        public static bool gamePauseOnDisconnectedDevice;

        #region Public methods

        /// <summary>
        /// Not assigned anywhere in this class.
        /// </summary>
        public static SvFileStoreWork fileStoreWorkOptions;
        private static string storageName;

        /// <summary>
        /// Open the handles to the user file storage system.
        /// This method must ve called first at the game initialize.
        /// A background thread is lauched to perform any file related IO.
        /// </summary>
        public static void OpenFileStore(string storageReadableName)
        {
            lock (lockState)
            {
                // A second open while the worker exists is ignored, so the queue and storage name
                // are set only once.
                if (threadWorker == null)
                {
                    // Id the container with the given name
                    storageName = storageReadableName;

                    // No device error yet
                    gamePauseOnDisconnectedDevice = false;

                    // Used for close operation
                    exitThreadWhenAllWorkFinished = false;

                    // Setup the work queue and start the worker thread
                    fileStoreWorkList = new List<SvFileStoreWork>();
                    exitWorkerThread = false;
                    eventRunWorkerThread = new AutoResetEvent(false);
                    // The worker starts by showing the device selector, so no work can run until a
                    // device is picked.
                    workerState = WORKER_STATE.OPEN_DEVICE;
                    threadWorker = new Thread(WorkerThreadFunction);
                    // The worker starts after every field it reads has been set, which is why this
                    // line comes last.
                    threadWorker.Start();
                }
            }
        }

        /// <summary>
        /// Close the previously lauched background thread to perform file related IO.
        /// This method must ve called at the game terminate to close any file
        /// and release any file system resource.
        /// </summary>
        static public void CloseFileStore()
        {
            lock (lockState)
            {
                // Pending unsaved work on stack
                if (fileStoreWorkList.Count > 0)
                {
                    // Queued writes are still served: the IDLE state sets exitWorkerThread once
                    // the queue is empty.
                    exitThreadWhenAllWorkFinished = true;
                }
                else
                {
                    // With nothing queued the switch does no more work and the loop ends on the
                    // next wake.
                    workerState = WORKER_STATE.CLOSE_THREAD;
                    // Ask the worker thread to exit
                    exitWorkerThread = true;
                }

                // Wake up the thread, in whatever state
                eventRunWorkerThread.Set();
            }
        }

        /// <summary>
        /// Post a work to the background thread responsable for IO with the user file system.
        /// This method does not guarantte that the work will be done because the store device
        /// may presently be not connected and the device select process may fail or
        /// the user may not select a new device after a disconnected device situation.
        /// These options can only be decided in the moment when the work is performed.
        /// @param forceNewDeviceSelect to true to allow the device select GUI regardless a device error condition
        /// @returns false when the work was not queued and will never be performed.
        /// </summary>
        static public bool StartStreamWorkToFile(SvFileStoreWork fileStoreWork, bool forceNewDeviceSelect)
        {
            lock (lockState)
            {
                // NONE means the store was never opened; such work is refused and marked done.
                if (workerState != WORKER_STATE.NONE)
                {
                    if (workerState == WORKER_STATE.DEVICE_ERROR)
                    {
                        if (forceNewDeviceSelect)
                        {
                            // The worker leaves DEVICE_ERROR only here, by going back to device
                            // selection, so a forced request also restarts selection.
                            workerState = WORKER_STATE.OPEN_DEVICE;
                        }
                        else
                        {
                            // Marked done so a caller polling the work gets the default options
                            // instead of waiting forever.
                            fileStoreWork.workDone = true; // causes a fail read
                            return false;
                        }
                    }
                    // The request is queued even while a device or container is still being
                    // opened; it runs once the state reaches IDLE.
                    fileStoreWorkList.Add(fileStoreWork);
                    eventRunWorkerThread.Set();
                    return true;
                }
            }
            fileStoreWork.workDone = true; // causes a fail read
            return false;
        }

        static public void Update()
        {
        }

        #endregion Public methods

        #region Implementation

        //**************************************************************
        // Background worker thread logic
        //**************************************************************

        enum WORKER_STATE
        {
            NONE,           // Initial state not connected to file system
            OPEN_DEVICE,    // Wait for user device selection with open device system GUI
            DEVICE_ERROR,   // Fatal device error, wait for new device selection
            OPEN_CONTAINER, // Open the container defined by the game name / id. (*)
            IDLE,           // Idle state but with the container system handle open (*)
            CLOSE_THREAD,   // Used for release file contents in a final store
        };
        /// <summary>
        /// Written by both the worker and callers; callers only change it under lockState.
        /// </summary>
        static WORKER_STATE workerState;

        /// <summary>
        /// Worker thread main loop function.
        /// A disconnected device reverts to the OPEN_DEVICE state and the device must be reopened
        /// for new file system work, while the game is flagged to pause.
        /// </summary>
        static void WorkerThreadFunction()
        {
            // Waits are capped so the loop still checks exitWorkerThread and device state without
            // a signal.
            int eventTimeout = 1000;

            // Pins the worker to hardware thread 3, away from the threads the game runs on.
            Thread.CurrentThread.SetProcessorAffinity(new[] { 3 });

            while (!exitWorkerThread)
            {
                eventRunWorkerThread.WaitOne(eventTimeout);
                eventTimeout = 1000;     // reset to 1 second
                try
                {
                    switch (workerState)
                    {
                        #region Open device
                        case WORKER_STATE.OPEN_DEVICE:
                            {
                                // A false result means the selector could not be shown yet,
                                // usually because the Guide is open, and is retried after 100 ms.
                                if (OpenDevice())
                                {
                                    lock (lockState)
                                    {
                                        // XBOX display emulator: To a genuine XBOX console works OpenDevice right away
                                        if (storageDevice != null)
                                        {
                                            workerState = WORKER_STATE.OPEN_CONTAINER;
                                        }
                                        else
                                        {
                                            // The user closed the selector without a device; the
                                            // worker stays idle until a request forces a new
                                            // selection.
                                            workerState = WORKER_STATE.DEVICE_ERROR;
                                        }
                                        eventRunWorkerThread.Set();
                                    }
                                }
                                else
                                {
                                    eventTimeout = 100;     // retry every .1 second
                                }
                            } break;

                        #endregion
                        #region Open container

                        case WORKER_STATE.OPEN_CONTAINER:
                            {
                                // Checked before any use of the device; a pulled device returns
                                // the worker to device selection and flags the game to pause.
                                if (CheckDeviceErrorReopen())
                                    break;

                                // Open a Storage Container
                                if (OpenContainer())
                                {
                                    lock (lockState)
                                    {
                                        workerState = WORKER_STATE.IDLE;
                                        eventRunWorkerThread.Set();

                                        // Clears the pause flag set by a disconnect once storage
                                        // can be used again.
                                        gamePauseOnDisconnectedDevice = false;
                                    }
                                }
                                else
                                {
                                    // XBOX display emulator: after device reset, without user connected to host,
                                    // the opened container always fails. reopen device to reset the states.
                                    lock (lockState)
                                    {
                                        // Forgets the device so the next forced request shows the
                                        // selector again.
                                        storageDevice = null;
                                        workerState = WORKER_STATE.DEVICE_ERROR;
                                    }
                                }
                            } break;
                        #endregion Open container

                        #region Input loop

                        //**************************************************************
                        // Input loop here. Healhty, opened, serveable
                        //**************************************************************
                        case WORKER_STATE.IDLE:
                            {
                                if (CheckDeviceErrorReopen())
                                    break;

                                lock (lockState)
                                {
                                    if (fileStoreWorkList.Count > 0)
                                    {
                                        SvFileStoreWork fileStoreWork = fileStoreWorkList[0];
                                        // Requests are served first in, first out, one per wake.
                                        fileStoreWorkList.RemoveAt(0);

                                        switch (fileStoreWork.typeOfWork)
                                        {
                                            case STORAGE_WORK.READ:
                                                // A missing, short or checksum-failed file gives an
                                                // empty stream, which leaves the caller with default
                                                // options.
                                                fileStoreWork.memoryStream = new MemoryStream(ReadContainerFileToByteArray(fileStoreWork.fileName));
                                                fileStoreWork.workDone = true;
                                                break;
                                            case STORAGE_WORK.WRITE:
                                                WriteByteArrayToContainerFile(fileStoreWork.fileName,
                                                    fileStoreWork.memoryStream.ToArray(), ref fileStoreWork.storingInfo);
                                                fileStoreWork.workDone = true;
                                                if (fileStoreWork.fileSaveEvent != null)
                                                    fileStoreWork.fileSaveEvent();
                                                break;
                                            case STORAGE_WORK.ERASE:
                                                WriteByteArrayToContainerFile(fileStoreWork.fileName,
                                                    new byte[0], ref fileStoreWork.storingInfo);
                                                fileStoreWork.memoryStream = new MemoryStream();
                                                fileStoreWork.workDone = true;
                                                if (fileStoreWork.fileSaveEvent != null)
                                                    fileStoreWork.fileSaveEvent();
                                                break;
                                            default:
                                                fileStoreWork.workDone = true;
                                                break;
                                        }
                                        // A write disposes the container to commit it, so the
                                        // worker always reopens the container before the next
                                        // request.
                                        workerState = WORKER_STATE.OPEN_CONTAINER;
                                        eventRunWorkerThread.Set();
                                    }

                                    // Ready to exit any IO request stacked and closing request waiting by the IDLE state
                                    if ((fileStoreWorkList.Count == 0) && exitThreadWhenAllWorkFinished)
                                    {
                                        exitWorkerThread = true;
                                    }
                                }
                            } break;
                        #endregion Input loop
                        case WORKER_STATE.DEVICE_ERROR:
                            // Without a device the queue is never served, so a close waiting for it
                            // ends here.
                            if (exitThreadWhenAllWorkFinished)
                                exitWorkerThread = true;
                            break;
                        case WORKER_STATE.CLOSE_THREAD:
                            break;
                        default:
                            break;
                    }
                }
                catch (Exception)
                {
                }
            }
            // Runs on the worker thread on exit, so the container is always disposed by the thread
            // that used it.
            CloseHandles();
            gamePauseOnDisconnectedDevice = false;
        }
        #region Open file system and container resources

        /// <summary>
        /// Displays the device selector GUI to the user to open a new file system device.
        /// </summary>
        /// <returns>true when the device selection is finished</returns>
        static bool OpenDevice()
        {
            // A device chosen earlier is kept until a disconnect or an error clears it.
            if (storageDevice != null)
                return true;
            // Wait for previous call to Show() to complete.
            if (!Guide.IsVisible)
            {
                try
                {
                    IAsyncResult async = StorageDevice.BeginShowSelector(null, null);
                    // Blocks the worker, not the game, until the user closes the selector.
                    async.AsyncWaitHandle.WaitOne();
                    storageDevice = StorageDevice.EndShowSelector(async);
                    // have seen it fail without an exception, to be safe check for storage device null
                    async.AsyncWaitHandle.Close(); // Close the wait handle.
                    if (storageDevice == null)
                    {
                        // Returns true with no device so the caller moves to DEVICE_ERROR instead
                        // of showing the selector in a loop.
                        return true;
                    }
                }
                catch (Exception)
                {
                    // No device selected
                    storageDevice = null;
                }
            }
            // False only when the Guide was open or the selector threw.
            return (storageDevice != null);
        }

        static bool CheckDeviceErrorReopen()
        {
            // Assumes a device is set; the worker only calls this in states reached with one.
            if (storageDevice.IsConnected)
                return false;

            // The device was disconnected: release the handles and select a device again.
            CloseHandles();
            gamePauseOnDisconnectedDevice = true;       // flag GAMEPLAY to pause

            lock (lockState)
            {
                workerState = WORKER_STATE.OPEN_DEVICE;
                eventRunWorkerThread.Set();
            }
            return true;
        }

        static bool OpenContainer()
        {
            // The container stays open between requests until a write commits it or the handles
            // close.
            if (storageContainer != null)
                return true;

            // Open a storage container
            try
            {
                IAsyncResult async =
                    storageDevice.BeginOpenContainer(storageName, null, null);
                async.AsyncWaitHandle.WaitOne();

                // have seen it fail without an exception, to be safe check for storage container null
                storageContainer = storageDevice.EndOpenContainer(async);
                // Close the wait handle.
                async.AsyncWaitHandle.Close();
            }
            catch (Exception)
            {
                storageContainer = null;
            }

            return (storageContainer != null);
        }

        /// <summary>
        /// Close all open file system handles
        /// </summary>
        static void CloseHandles()
        {
            if (storageContainer != null)
            {
                storageContainer.Dispose();
                storageContainer = null;
            }
            if (storageDevice != null)
            {
                // Only the reference is dropped; the device itself needs no disposal.
                storageDevice = null;
            }
        }
        #endregion

        #region File storage business
        // ---------------
        // CHECKSUM stuff
        // ---------------

        /// <summary>
        /// Reads the file size, checksum and content from the stream.
        /// </summary>
        /// <returns>The file content, or an empty array if it is incomplete or fails the checksum</returns>
        static byte[] ReadFileFromStream(BinaryReader binaryReader)
        {
            try
            {
                int fileSize = binaryReader.ReadInt32();
                int checkSum = binaryReader.ReadInt32();
                byte[] fileData = binaryReader.ReadBytes(fileSize);
                // A truncated file gives fewer bytes than the stored length and is treated as
                // empty.
                if (fileData.Length != fileSize)
                    return new byte[0];

                // Check for file modification
                int checkSumCheck = 0;
                // The checksum is the plain sum of the bytes, e.g. bytes 1, 2, 250 give 253. It
                // does not notice reordered bytes.
                for (int i = 0; i < fileSize; i++)
                    checkSumCheck += fileData[i];
                if (checkSumCheck != checkSum)
                {
                    return new byte[0];
                }

                return fileData;
            }
            catch (Exception)
            {
                // fall trough with fail return
            }

            return new byte[0];
        }

        /// <summary>
        /// Writes the file size, checksum and content to the stream.
        /// Nothing is written for an empty content.
        /// </summary>
        /// <returns>True if the content is written</returns>
        static bool WriteFileToStream(BinaryWriter binaryWriter, byte[] fileData)
        {
            try
            {
                if (fileData.Length == 0)
                    return true;

                // generate a checksum for file modification
                int checkSumCheck = 0;
                for (int i = 0; i < fileData.Length; i++)
                    checkSumCheck += fileData[i];

                binaryWriter.Write(fileData.Length);
                binaryWriter.Write(checkSumCheck);
                binaryWriter.Write(fileData);
                return true;
            }
            catch (Exception)
            {
                // fall trough with fail return
            }
            return false;
        }

        /// <summary>
        /// Open and reads the game archive file from the container
        /// </summary>
        /// <returns>An array of bites with the serialized user file content. This is empty if the container does not contain a valid requested file</returns>
        static byte[] ReadContainerFileToByteArray(string fileName)
        {
            if (storageContainer == null)
                return new byte[0];

            try
            {
                // OpenFile is cast to FileStream so that WriteByteArrayToContainerFile can read
                // its Name; a missing file throws and reads as empty.
                using (FileStream fileStream = (FileStream)storageContainer.OpenFile(fileName, FileMode.Open, FileAccess.Read))
                {
                    BinaryReader binaryReader = new BinaryReader(fileStream);

                    return ReadFileFromStream(binaryReader);
                }

            }
            catch (Exception)
            {
                // Fall trough for the empty file
            }

            return new byte[0];
        }

        /// <summary>
        /// Creates and writes the game archive file to the container
        /// </summary>
        /// <returns>True of the file is correctly written to the container</returns>
        static bool WriteByteArrayToContainerFile(string fileName, byte[] fileData, ref string storingInfo)
        {
            if (storageContainer == null)
                return false;

            try
            {
                using (FileStream fileStream = (FileStream)storageContainer.OpenFile(fileName,
                    (fileData.Length == 0) ? FileMode.Truncate : FileMode.OpenOrCreate, FileAccess.Write))
                {
                    BinaryWriter binaryWriter = new BinaryWriter(fileStream);

                    // The first letter of the file path tells which kind of device holds the
                    // container.
                    switch (fileStream.Name.Substring(0, 1))
                    {
                        case "C":
                            storingInfo = "Hard Drive";
                            break;
                        case "x":
                            // TotalSpace is in bytes; dividing twice by 1024 gives megabytes for
                            // the comparison.
                            if (storageDevice.TotalSpace / 1024 / 1024 >= 109568)
                                // Microsoft Xbox 360 Hard Drive 120 GB 109,568 Total Blocks 175,232,000 Total Blocks available for game storage
                                storingInfo = "Hard Drive";
                            else
                                // Official Microsoft Xbox 360 Memory Unit 16 MB 496 Total blocks 492,544 Total blocks available for game storage
                                storingInfo = "Memory Unit";
                            break;
                        default:
                            storingInfo = "Memory Unit";
                            break;
                    }

                    if (WriteFileToStream(binaryWriter, fileData))
                    {
                        fileStream.Close();
                        // Close the container to commit changes.
                        storageContainer.Dispose();
                        storageContainer = null;

                        return true;
                    }

                    fileStream.Close();
                    // Fallback to fail return
                }

            }
            catch (Exception)
            {
            }

            return false;
        }

        #endregion File storage business

        /// <summary>
        /// Posts a read request for the game options file to the background thread.
        /// @returns A handle to a stream worker file, or null if the request was not queued
        /// </summary>
        public static SvFileStoreWork StartLoadGameOptionsFromFile()
        {
            // Protected file business logic: call only from main thread
            try
            {
                SvFileStoreWork streamFileWork;

                // Post a read request for the options file
                streamFileWork = new SvFileStoreWork(STORAGE_WORK.READ, "GameOptions", new MemoryStream(), null);
                // When this returns false the work was already marked done and no worker will
                // touch it.
                if (StartStreamWorkToFile(streamFileWork, false)) // Attention if workDone due to device fail no new thread!
                {
                    return streamFileWork;
                }
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Reads the game options from a finished background thread read work.
        /// @param streamFileWork The fileStoreWork posted for the read
        /// @returns The loaded game options, or the defaults if the data is not ready.
        /// </summary>
        public static SvGameOptions LoadGameOptionsFromStreamWork(SvFileStoreWork streamFileWork)
        {
            // The default margin is the negated screen title-safe X, e.g. -64 for X = 64, with
            // both volumes at 0.80.
            SvGameOptions gameOptions = new SvGameOptions(SvScreenManager.instance.titleSafeArea.X * -1);

            // Atomic file store work access for any thread, do not wait for workDone else
            lock (lockState)
            {
                // If the data was not ready the initial default values are returned.
                if (streamFileWork.workDone)
                {
                    // Update game options from user store, or keep the defaults if the file is empty
                    try
                    {
                        BinaryReader binaryReader = new BinaryReader(streamFileWork.memoryStream);
                        // Read order must match the write order in SaveGameOptionsToFile: int
                        // margin, then two doubles.
                        gameOptions.titleSafeAreaX = binaryReader.ReadInt32();
                        gameOptions.volumeSoundBackground = (float)binaryReader.ReadDouble();
                        gameOptions.volumeSoundEffect = (float)binaryReader.ReadDouble();
                    }
                    catch (Exception)
                    {

                    }

                    // Input validation that may break the input and menu UI logic
                    // Potential XBOX360 TRC violation when new user profile or major hardware change
                    if ((gameOptions.titleSafeAreaX < 0) ||
                        (gameOptions.titleSafeAreaX > SvScreenManager.instance.titleSafeArea.X))
                    {
                        // Reset from the current screen, so a setting saved on a different display
                        // cannot exceed today's safe area.
                        gameOptions.titleSafeAreaX = SvScreenManager.instance.titleSafeArea.X * -1;
                    }
                    // Volumes outside 0 to 1 become full volume, not the 0.80 default.
                    if ((gameOptions.volumeSoundBackground < 0.0f) ||
                        (gameOptions.volumeSoundBackground > 1.0f))
                    {
                        gameOptions.volumeSoundBackground = 1.0f;
                    }
                    if ((gameOptions.volumeSoundEffect < 0.0f) ||
                        (gameOptions.volumeSoundEffect > 1.0f))
                    {
                        gameOptions.volumeSoundEffect = 1.0f;
                    }
                }
            }
            return gameOptions;
        }

        /// <summary>
        /// Attempt to save the game options changed in the options menu.
        /// @param gameOptions All editable game options
        /// @returns A handle to the posted write work, or null if the request was not queued.
        /// </summary>
        public static SvFileStoreWork SaveGameOptionsToFile(SvGameOptions gameOptions, FileSaving_Delegate fileSaveEvent)
        {
            // Protected file business logic: call only from main thread
            try
            {
                SvFileStoreWork streamFileWork;

                // Save to stream memory and post request to store to file system
                streamFileWork = new SvFileStoreWork(STORAGE_WORK.WRITE, "GameOptions", new MemoryStream(), fileSaveEvent);

                BinaryWriter binaryWriter = new BinaryWriter(streamFileWork.memoryStream);
                binaryWriter.Write(gameOptions.titleSafeAreaX);
                // Volumes are stored as doubles, 8 bytes each, so a file holds 4 + 8 + 8 = 20 data
                // bytes after the length and checksum.
                binaryWriter.Write((double)gameOptions.volumeSoundBackground);
                binaryWriter.Write((double)gameOptions.volumeSoundEffect);
                if (StartStreamWorkToFile(streamFileWork, false)) // Attention if workDone due to device fail no new thread!
                {
                    return streamFileWork;
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        #endregion Implementation
    }

}
