using System;
using System.IO;
using System.Collections;
using System.Threading;

namespace TorveLin.IO
{
    /// <summary>
    /// Provides a multiple-reader streaming method that can be used to sequentially read data from an underlying stream that can share the same data source in multiple threads.  This class cannot be inherited.
    /// </summary>
    public sealed class SharedReadStream : Stream
    {
        Stream pBaseStream;
        ArrayList pSubscribers = new ArrayList();
        bool pIsStreamClosed;
        int pBufferSize = 45;
        int pMaximumCapacity = 8192;
        ThreadPriority pThreadPriority = ThreadPriority.AboveNormal;
        DualChannelStream pDefaultStream;
        Thread ReadingThread;

        /// <summary>
        /// Constructs a new SharedReadStream system to allow multiple synchronous/asynchronous reads of the specified data stream.
        /// </summary>
        /// <param name="baseStream">Specifies the base, unique data stream from which data is read.</param>
        public SharedReadStream(Stream baseStream)
        {
            this.pBaseStream = baseStream;
            // A NetworkStream has no Length; the channels check it the same way.
            long tempLength = (this.pBaseStream is System.Net.Sockets.NetworkStream) ? 0 : this.pBaseStream.Length;
            // The default channel is registered before the reading thread starts, so it receives
            // every byte read from the base stream.
            this.pDefaultStream = this.GetStream();
            this.ReadingThread = new Thread(new ThreadStart(this.ReadingThreadProc));
            this.ReadingThread.Name = "TorveLins Shared Stream Reading Thread (http://www.vendor.example)";
            // A background thread does not keep the process alive if Close is never called.
            this.ReadingThread.IsBackground = true;
            // Later changes to ThreadPriority are applied by the reading loop, and only on Windows
            // CE.
            this.ReadingThread.Priority = this.pThreadPriority;
            this.ReadingThread.Start();
        }

        /// <summary>
        /// Provides a new Stream object through which data can be read.
        /// </summary>
        /// <returns>Returns a DualChannelStream object through which data can be read that matches the current base stream.</returns>
        public DualChannelStream GetStream()
        {
            // Each channel buffers its reads in its own memory stream, which the reading thread
            // fills, while its writes go straight to the shared base stream. A channel only
            // receives data read after it has been registered.
            DualChannelStream channel = new DualChannelStream(new MemoryStream(this.pBufferSize), this.pBaseStream);
            // The reading thread enumerates this list under the same lock, so a channel is never
            // added while data is being copied.
            lock (this.pSubscribers.SyncRoot)
            {
                this.pSubscribers.Add(channel);
            }
            return channel;
        }

        /// <summary>
        /// Gets or sets the thread priority at which to process stream IO operations.
        /// </summary>
        public ThreadPriority ThreadPriority
        {
            get
            {
                return this.pThreadPriority;
            }
            set
            {
                this.pThreadPriority = value;
            }
        }

        /// <summary>
        /// Gets a text representation of this SharedReadStream object.
        /// </summary>
        /// <returns>Returns a string representing this SharedReadStream object.</returns>
        public override string ToString()
        {
            if (this.pBaseStream != null)
            {
                return "Multiple Reader Stream on " + this.pBaseStream.ToString();
            }
            else
            {
                return "Multiple Reader Stream (No underlying data source)";
            }
        }

        /// <summary>
        /// Disposes this SharedReadStream automatically when it has been garbage collected.
        /// </summary>
        ~SharedReadStream()
        {
            // The finalizer only matters if Close was never called, because Close suppresses
            // finalization.
            this.Close();
        }

        /// <summary>
        /// Gets or sets the number of bytes to be read in each read cycle thus the number of bytes to be sent to all streams.  The recommended buffer size is 1024.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">Buffer sizes must be at least one byte long.</exception>
        public int BufferSize
        {
            get
            {
                return this.pBufferSize;
            }
            set
            {
                if ((value < 1))
                {
                    throw new ArgumentOutOfRangeException("value", "The SharedReadStream buffer size cannot be below a value of one.  A value of 1024 is recommended to take advantage of read-buffering and reduced CPU usage.");
                }
                this.pBufferSize = value;
            }
        }

        /// <summary>
        /// Gets whether this Stream data source is a readable and allows reads or not.
        /// </summary>
        public override bool CanRead
        {
            get
            {
                return this.pBaseStream.CanRead;
            }
        }

        /// <summary>
        /// Gets whether this Stream data source supports Seek operations.
        /// </summary>
        public override bool CanSeek
        {
            get
            {
                return this.pBaseStream.CanSeek;
            }
        }

        /// <summary>
        /// Gets whether this Stream data source can be written to or not.
        /// </summary>
        public override bool CanWrite
        {
            get
            {
                return this.pBaseStream.CanWrite;
            }
        }

        /// <summary>
        /// Flushes this stream's data immediately to the underlying base stream to be written.
        /// </summary>
        public override void Flush()
        {
            this.pBaseStream.Flush();
        }

        /// <summary>
        /// Gets the number of bytes currently available in the default shared read channel.
        /// </summary>
        public override long Length
        {
            get
            {
                return this.pDefaultStream.Length;
            }
        }

        /// <summary>
        /// Gets or sets the current position of the default shared read channel.
        /// </summary>
        public override long Position
        {
            get
            {
                return this.pDefaultStream.Position;
            }
            set
            {
                this.pDefaultStream.Position = value;
            }
        }

        /// <summary>
        /// Reads the specified number of bytes or less from the default shared read channel of this SharedReadStream's base stream and copies it to the specified byte array buffer.
        /// </summary>
        /// <param name="buffer">Specifies the array to store the bytes read.</param>
        /// <param name="offset">Specifies the zero-based index to start writing at in the buffer.</param>
        /// <param name="count">Specifies the maximum number of bytes to read.</param>
        /// <returns>Returns the number of bytes successfully read into the buffer.</returns>
        public override int Read(byte[] buffer, int offset, int count)
        {
            return this.pDefaultStream.Read(buffer, offset, count);
        }

        /// <summary>
        /// Seeks to the specified position in the default shared read channel of this SharedReadStream's base stream.
        /// </summary>
        /// <param name="offset">Specifies the distance to seek, in bytes.</param>
        /// <param name="origin">Indicates the reference point from which the seek will be performed.</param>
        /// <returns>Returns the new position.</returns>
        public override long Seek(long offset, SeekOrigin origin)
        {
            return this.pDefaultStream.Seek(offset, origin);
        }

        /// <summary>
        /// Sets the length of the underlying base stream.
        /// </summary>
        /// <param name="value">Specifies the new length of this stream.</param>
        public override void SetLength(long value)
        {
            this.pBaseStream.SetLength(value);
        }

        /// <summary>
        /// Writes the specified number of bytes into this SharedReadStream's underlying base stream.
        /// </summary>
        /// <param name="buffer">Specifies the data to be written.</param>
        /// <param name="offset">Specifies the starting position in the array from where writing will be performed.</param>
        /// <param name="count">Specifies the maximum number of bytes to be written into the underlying base stream.</param>
        public override void Write(byte[] buffer, int offset, int count)
        {
            this.pDefaultStream.Write(buffer, offset, count);
        }

        /// <summary>
        /// Closes this SharedReadStream's underlying base stream and all of its read channels.
        /// </summary>
        public override void Close()
        {
            // Close runs only once; later calls, including one from the finalizer, return here.
            if ((this.pIsStreamClosed == true))
            {
                return;
            }
            // Setting the flag first ends the reading loop at its next check.
            this.pIsStreamClosed = true;
            GC.SuppressFinalize(this);
            this.pBaseStream.Close();
            lock (this.pSubscribers.SyncRoot)
            {
                foreach (Stream t in this.pSubscribers)
                {
                    t.Close();
                }
            }
            this.Dispose(true);
            if (this.ReadingThread != null)
            {
                // The reading thread gets half a second to leave its loop before it is aborted.
                // Errors from Abort are ignored.
                if (!this.ReadingThread.Join(500))
                {
                    try
                    {
                        this.ReadingThread.Abort();
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Initiates an asynchronous read operation on the default shared read channel of this SharedReadStream.
        /// </summary>
        /// <param name="buffer">Specifies an array of bytes that is the location in memory to store data read from the stream.</param>
        /// <param name="offset">Specifies the byte offset in array at which the read bytes will be placed.</param>
        /// <param name="count">Specifies the maximum number of bytes to read.</param>
        /// <param name="callback">Specifies an optional asynchronous callback, to be called when the read is complete.</param>
        /// <param name="state">Specifies a state object containing data to be used by the callback process.</param>
        /// <returns>Returns an IAsyncResult that represents the asynchronous read, which could still be pending.</returns>
        public override IAsyncResult BeginRead(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
        {
            return this.pDefaultStream.BeginRead(buffer, offset, count, callback, state);
        }

        /// <summary>
        /// Initiates an asynchronous writing operation into this SharedReadStream's underlying base stream.
        /// </summary>
        /// <param name="buffer">Specifies the data to be written.</param>
        /// <param name="offset">Specifies the starting position in the array from where writing will be performed.</param>
        /// <param name="count">Specifies the maximum number of bytes to be written into the underlying base stream.</param>
        /// <param name="callback">Specifies an optional asynchronous callback, to be called when the write is complete.</param>
        /// <param name="state">Specifies a state object containing data to be used by the callback process.</param>
        /// <returns>Returns an IAsyncResult that represents the asynchronous write, which could still be pending.</returns>
        public override IAsyncResult BeginWrite(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
        {
            return this.pBaseStream.BeginWrite(buffer, offset, count, callback, state);
        }

        /// <summary>
        /// Waits for the pending asynchronous read to complete and returns the result.
        /// </summary>
        /// <param name="asyncResult">Specifies the reference to the pending asynchronous request to finish.</param>
        /// <returns>Returns the number of bytes read from the stream, between zero (0) and the number of bytes you requested.</returns>
        public override int EndRead(IAsyncResult asyncResult)
        {
            return this.pDefaultStream.EndRead(asyncResult);
        }

        /// <summary>
        /// Ends an asynchronous writing operation into this SharedReadStream's underlying base stream.
        /// </summary>
        /// <param name="asyncResult">A reference to the outstanding asynchronous I/O request.</param>
        public override void EndWrite(IAsyncResult asyncResult)
        {
            this.pBaseStream.EndWrite(asyncResult);
        }

        /// <summary>
        /// Reads a byte from the default shared read channel or returns -1 if the end of the stream has been reached.
        /// </summary>
        /// <returns>Returns an integer representing the byte read.</returns>
        public override int ReadByte()
        {
            return this.pDefaultStream.ReadByte();
        }

        /// <summary>
        /// Writes a byte to the underlying base stream.
        /// </summary>
        /// <param name="value">Specifies the byte value to write.</param>
        public override void WriteByte(byte value)
        {
            this.pDefaultStream.WriteByte(value);
        }

        /// <summary>
        /// Reading thread that continuously replicates data read from the underlying stream, in one or more bytes read at a time, to all connected streams.
        /// </summary>
        public void ReadingThreadProc()
        {
            ArrayList killList = new ArrayList();
            while ((this.pIsStreamClosed == false))
            {
                try
                {
                    // Apply a changed thread priority on Windows CE.
                    if ((this.ReadingThread.Priority != this.pThreadPriority))
                    {
                        if ((Environment.OSVersion.Platform == PlatformID.WinCE))
                        {
                            this.ReadingThread.Priority = this.pThreadPriority;
                        }
                    }
                    long currentPosition;
                    long length = (this.pBaseStream is System.Net.Sockets.NetworkStream) ? 0 : this.pBaseStream.Length;
                    // This reads the larger of the reported length and BufferSize in one call, so
                    // data already waiting in the base stream is taken at once.
                    long bufferSize = ((length > this.pBufferSize) ? length : this.pBufferSize);
                    byte[] b = new byte[(int)bufferSize];
                    int bytesRead = this.pBaseStream.Read(b, 0, (int)bufferSize);
                    // When nothing was read, the loop waits 100 ms instead of spinning on an idle
                    // source.
                    if ((bytesRead <= 0))
                    {
                        Thread.Sleep(100);
                        continue;
                    }
                    // Every registered channel gets its own copy of the same bytes. This happens
                    // under the list lock, so channels cannot be added mid-copy.
                    lock (this.pSubscribers.SyncRoot)
                    {
                        foreach (DualChannelStream mem in this.pSubscribers)
                        {
                            try
                            {
                                // This is the same lock the channel takes for Read, ReadByte, Seek
                                // and Position, so a reader never sees the stream while it is
                                // moved to the end and back.
                                lock (mem.ReadingSyncRoot)
                                {
                                    // A channel past pMaximumCapacity (8192 bytes) is emptied only
                                    // when its reader has consumed everything, and the new data
                                    // then starts at position zero. A reader that lags keeps its
                                    // stream growing.
                                    if (((mem.ReadingStream.Length > this.pMaximumCapacity)
                                                && (mem.ReadingStream.Position == mem.ReadingStream.Length)))
                                    {
                                        mem.ReadingStream.SetLength(0);
                                        mem.ReadingStream.Write(b, 0, bytesRead);
                                        mem.ReadingStream.Seek(0, SeekOrigin.Begin);
                                    }
                                    else
                                    {
                                        // New data is appended at the end, and then the reader's
                                        // position is restored so unread bytes stay in order.
                                        currentPosition = mem.ReadingStream.Position;
                                        mem.ReadingStream.Seek(0, SeekOrigin.End);
                                        mem.ReadingStream.Write(b, 0, bytesRead);
                                        mem.ReadingStream.Seek(currentPosition, SeekOrigin.Begin);
                                    }
                                }
                            }
                            catch (ObjectDisposedException)
                            {
                                // Disposed channels are collected and removed after the loop,
                                // because the list cannot change while it is being enumerated.
                                killList.Add(mem);
                            }
                        }
                        if ((killList.Count == 0))
                        {
                            // With no dead channels, the loop goes straight to the next read.
                            continue;
                        }
                        foreach (DualChannelStream killCandidate in killList)
                        {
                            if (this.pSubscribers.Contains(killCandidate))
                            {
                                this.pSubscribers.Remove(killCandidate);
                            }
                        }
                        killList.Clear();
                    }
                }
                catch (ThreadAbortException)
                {
                    // An abort from Close ends the loop.
                    break;
                }
                catch (ObjectDisposedException)
                {
                    // A disposed base stream ends sharing for every channel.
                    this.Close();
                    break;
                }
                catch
                {
                    // A failing source is retried after the same wait as an idle one, not at once.
                    Thread.Sleep(100);
                }
                finally
                {
                    // Other errors are ignored and the read is retried. Every pass yields the rest
                    // of its time slice here.
                    Thread.Sleep(0);
                }
            }
        }
    }

    /// <summary>
    /// Provides a simplified Stream that fills two distinct internal streams, one for reading and one for writing.  This mechanism ensures that, if the underlying Read method blocks and there are outstanding writes, those writes are completed in a non-blocked form.
    /// </summary>
    /// <remarks>Read operations are performed on the read stream and writes are performed on the write stream.  Both streams must already be opened and seeked to the correct positions for this stream to function properly.</remarks>
    public sealed class DualChannelStream : Stream
    {
        Stream _ReadStream;
        Stream _WriteStream;
        object _ReadSyncRoot = new object();
        object _WriteSyncRoot;

        /// <summary>
        /// Creates a new DualChannelStream utilizing the specified reading and writing streams.
        /// </summary>
        /// <param name="readingStream">Specifies the stream to use for reads.</param>
        /// <param name="writingStream">Specifies the stream to use for writes.</param>
        public DualChannelStream(Stream readingStream, Stream writingStream)
        {
            // Both streams are used as given; neither is opened or positioned here.
            this._ReadStream = readingStream;
            this._WriteStream = writingStream;
            // Every channel over the same writing stream shares its write lock.
            this._WriteSyncRoot = writingStream;
        }

        /// <summary>
        /// Reads the requested number of bytes from the reading stream and copies them to the specified byte array.
        /// </summary>
        /// <param name="buffer">Specifies the byte array to fill with readable data.</param>
        /// <param name="offset">Specifies the offset in the array to start filling at.</param>
        /// <param name="count">Specifies the maximum number of bytes to read into the array.</param>
        /// <returns>Returns the number of bytes actually read.</returns>
        public override int Read(byte[] buffer, int offset, int count)
        {
            // Reads hold the same lock that SharedReadStream takes while appending, so a read
            // never overlaps an append.
            lock (this._ReadSyncRoot)
            {
                return this._ReadStream.Read(buffer, offset, count);
            }
        }

        /// <summary>
        /// Reads a byte from the reading stream or returns -1 when the end of the stream is reached.
        /// </summary>
        /// <returns>Returns a byte read from the underlying stream.</returns>
        public override int ReadByte()
        {
            lock (this._ReadSyncRoot)
            {
                return this._ReadStream.ReadByte();
            }
        }

        /// <summary>
        /// Writes the specified byte array into the writing stream.
        /// </summary>
        /// <param name="buffer">Specifies the bytes to write.</param>
        /// <param name="offset">Specifies the offset to start writing at.</param>
        /// <param name="count">Specifies the maximum number of bytes to write.</param>
        public override void Write(byte[] buffer, int offset, int count)
        {
            // Writes take the writing stream's lock, so they never wait for a read in progress.
            lock (this._WriteSyncRoot)
            {
                this._WriteStream.Write(buffer, offset, count);
            }
        }

        /// <summary>
        /// Writes the specified byte into the writing stream.
        /// </summary>
        /// <param name="value">Specifies the byte value to write to the stream.</param>
        public override void WriteByte(byte value)
        {
            lock (this._WriteSyncRoot)
            {
                this._WriteStream.WriteByte(value);
            }
        }

        /// <summary>
        /// Gets a write synchronization object.  This object can be used in a lock statement to require that code be run in order.
        /// </summary>
        /// <remarks>Write operations on this stream are automatically synchronized using the WritingSyncRoot, thus you do not have to manually lock the WritingSyncRoot before calling a write operation.</remarks>
        public object WritingSyncRoot
        {
            get
            {
                return this._WriteSyncRoot;
            }
        }

        /// <summary>
        /// Gets the stream used for reads.
        /// </summary>
        public Stream ReadingStream
        {
            get
            {
                return this._ReadStream;
            }
        }

        /// <summary>
        /// Gets the stream used for writes.
        /// </summary>
        public Stream WritingStream
        {
            get
            {
                return this._WriteStream;
            }
        }

        /// <summary>
        /// Gets a read synchronization object.  This object can be used in a lock statement to require that read code be run in order.
        /// </summary>
        public object ReadingSyncRoot
        {
            get
            {
                return this._ReadSyncRoot;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the reading stream can be read.
        /// </summary>
        public override bool CanRead
        {
            get
            {
                return this._ReadStream.CanRead;
            }
        }

        /// <summary>
        /// Gets whether the reading stream supports Seek operations.
        /// </summary>
        public override bool CanSeek
        {
            get
            {
                return this._ReadStream.CanSeek;
            }
        }

        /// <summary>
        /// Gets whether the writing stream can be written to or not.
        /// </summary>
        public override bool CanWrite
        {
            get
            {
                return this._WriteStream.CanWrite;
            }
        }

        /// <summary>
        /// Flushes the writing stream under the write synchronization lock.
        /// </summary>
        public override void Flush()
        {
            lock (this._WriteSyncRoot)
            {
                this._WriteStream.Flush();
            }
        }

        /// <summary>
        /// Gets the number of bytes available to be read from the reading stream.
        /// </summary>
        public override long Length
        {
            get
            {
                lock (this._ReadSyncRoot)
                {
                    // NetworkStream does not support Length, so for it Length only tells whether
                    // any data is waiting: 1 if so, 0 otherwise.
                    if (this._ReadStream is System.Net.Sockets.NetworkStream)
                    {
                        System.Net.Sockets.NetworkStream networkStream = ((System.Net.Sockets.NetworkStream)this._ReadStream);
                        return ((networkStream.DataAvailable == true) ? 1 : 0);
                    }
                    else
                    {
                        return this._ReadStream.Length;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the position within the reading stream.  This property is fully synchronized.
        /// </summary>
        public override long Position
        {
            get
            {
                lock (this._ReadSyncRoot)
                {
                    return this._ReadStream.Position;
                }
            }
            set
            {
                lock (this._ReadSyncRoot)
                {
                    this._ReadStream.Position = value;
                }
            }
        }

        /// <summary>
        /// Sets the position within the reading stream.  This method is fully synchronized.
        /// </summary>
        /// <param name="offset">Specifies the distance in bytes to seek.</param>
        /// <param name="origin">Indicates where the seek should take place from.</param>
        /// <returns>Returns the new position.</returns>
        public override long Seek(long offset, SeekOrigin origin)
        {
            lock (this._ReadSyncRoot)
            {
                return this._ReadStream.Seek(offset, origin);
            }
        }

        /// <summary>
        /// Sets the length of the writing stream.
        /// </summary>
        /// <param name="value">Specifies the new length of the writing stream.</param>
        public override void SetLength(long value)
        {
            // Length reports the reading stream, but this changes the writing stream.
            lock (this._WriteSyncRoot)
            {
                this._WriteStream.SetLength(value);
            }
        }
    }
}
