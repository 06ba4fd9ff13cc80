/*
 * Persists one object of type T to a file under the app's persistent data path with
 * BinaryFormatter, reading and writing it on a BackgroundWorker so callers are not blocked. Load
 * and Save either start the worker at once or queue their state in waitingStates, whose first
 * entry is the operation in progress. The worker only sets threadCompleted. The owner must call
 * Update regularly, and Update then fires OnLoaded or OnSaved on the calling thread, drops the
 * finished entry and starts the next queued one. Delete runs synchronously.
 */
namespace WelbeVel.IO
{
    using System;
    using System.ComponentModel;
    using System.Collections.Generic;
    using System.IO;

    using UnityEngine;

    using BinaryFormatter = System.Runtime.Serialization.Formatters.Binary.BinaryFormatter;

    public class BinarySave<T> where T : class, ICloneable, new()
    {
        /// <summary>
        /// Receives exception messages from load, save and delete; during load and save it is
        /// invoked on the worker thread.
        /// </summary>
        public System.Action<string> ErrorException;

        /// <summary>
        /// Invoked from Update with the loaded object, which is null when there is no file or
        /// reading fails, unless IfNullCreateNew is set.
        /// </summary>
        public System.Action<T> OnLoaded;

        public System.Action OnSaved;

        protected IOState currentState;

        protected BackgroundWorker thread;

        protected readonly bool IfNullCreateNew;

        protected readonly string filePath;

        /// <summary>
        /// Set by the worker as its last step; Update polls it to finish the operation on the
        /// owner's thread.
        /// </summary>
        protected bool threadCompleted;

        /// <summary>
        /// Object being written by the running save. waitingSaveData holds only the latest object
        /// passed to Save while busy, so each later Save replaces the earlier queued object.
        /// </summary>
        protected T threadSaveData;

        protected T waitingSaveData;

        protected T loadedData;

        /// <summary>
        /// Queue of pending operations whose first entry is the one running; WorkCompleted drops it
        /// with Remove, which removes the first match.
        /// </summary>
        protected List<IOState> waitingStates = new List<IOState>();

        public BinarySave(string fileName, bool ifNullCreateNew = false)
        {
            this.filePath = Application.persistentDataPath + "/" + fileName;
            this.IfNullCreateNew = ifNullCreateNew;
            this.thread = new BackgroundWorker();
        }

        ~BinarySave()
        {
            this.thread = null;
            this.threadSaveData = null;
            this.waitingSaveData = null;
            this.loadedData = null;
        }

        /// <summary>
        /// Allows one queued repeat of the running operation on top of its own entry, and at most
        /// one entry for any other state. For example, while A is being saved, Save(B) then Save(C)
        /// leaves [Saving, Saving] with waitingSaveData set to C, so only C is written after A.
        /// </summary>
        protected virtual void AddWaitingState(IOState state)
        {
            if (this.currentState == state)
            {
                if (this.waitingStates.FindAll((s) => s == state).Count < 2)
                {
                    this.waitingStates.Add(state);
                }
            }
            else if (!this.waitingStates.Contains(state))
            {
                this.waitingStates.Add(state);
            }
            

        }

        protected virtual void RemoveState(IOState state)
        {
            this.waitingStates.Remove(state);
        }

        public void Update()
        {
            // IsBusy is also checked because threadCompleted is set before DoWork returns, and
            // RunWorkerAsync throws while the worker is still busy.
            if (this.threadCompleted && !this.thread.IsBusy)
            {
                this.WorkCompleted();
            }
        }

        protected virtual void WorkCompleted()
        {
            this.threadCompleted = false;
            this.RemoveState(this.currentState);
            switch (this.currentState)
            {
                case IOState.Loading:
                    if (this.OnLoaded != null)
                    {
                        this.OnLoaded.Invoke(this.loadedData);
                    }

                    // Cleared so the object is not held here after it has been handed to OnLoaded.
                    this.loadedData = null;
                    break;
                case IOState.Saving:
                    if (this.OnSaved != null)
                    {
                        this.OnSaved.Invoke();
                    }
                    break;
            }

            this.StartNextState();
        }

        protected virtual void StartNextState()
        {
            // Both handlers are detached first so the worker runs only the one attached below;
            // adding alone would stack handlers across runs.
            this.thread.DoWork -= this.LoadThread;
            this.thread.DoWork -= this.SavingThread;
            
            if(this.waitingStates.Count > 0)
            {
                this.currentState = this.waitingStates[0];
                switch (this.waitingStates[0])
                {
                    case IOState.Loading:
                        this.thread.DoWork += this.LoadThread;
                        this.thread.RunWorkerAsync();
                        break;
                    case IOState.Saving:
                        // The queued object moves to threadSaveData, so a Save arriving during
                        // this write queues again instead of changing the data being written.
                        this.threadSaveData = this.waitingSaveData;
                        this.waitingSaveData = null;
                        this.thread.DoWork += this.SavingThread;
                        this.thread.RunWorkerAsync();
                        break;
                }
            }
            else
            {
                this.currentState = IOState.None;
            }
        }

        public virtual void Load()
        {
         
            // Queuing also when the list is non-empty keeps the order while a finished operation
            // still waits for Update.
            if(this.thread.IsBusy || this.waitingStates.Count > 0) // if busy save task
            {
                this.AddWaitingState(IOState.Loading);
            }
            else
            {
                this.threadCompleted = false;
                this.currentState = IOState.Loading;
                // The running operation is kept as the first list entry, so AddWaitingState and
                // RemoveState treat it as part of the queue.
                this.waitingStates.Add(IOState.Loading);
                this.thread.DoWork += this.LoadThread;
                this.thread.RunWorkerAsync();
            }
        }

        protected virtual void LoadThread(object sender, DoWorkEventArgs eventArgs)
        {
            this.loadedData = null;

            if (File.Exists(this.filePath))
            {
                FileStream fStream = null;
                try
                {
                    fStream = File.Open(this.filePath, FileMode.Open);
                    var bFormatter = new BinaryFormatter();
                    // A read error is reported and leaves loadedData null; the load still
                    // completes and OnLoaded still fires.
                    this.loadedData = (T) bFormatter.Deserialize(fStream);
                }
                catch (Exception e)
                {
                    if (this.ErrorException != null)
                    {
                        this.ErrorException.Invoke(e.Message);
                    }
                }
                finally
                {
                    if (fStream != null)
                    {
                        fStream.Flush();
                        fStream.Close();
                    }
                }
            }

            // With IfNullCreateNew, a missing or unreadable file yields a fresh T instead of null.
            if (this.IfNullCreateNew && this.loadedData == null)
            {
                this.loadedData = new T();
            }
            
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            // Set last, so Update never finishes the load before loadedData is final.
            this.threadCompleted = true;
        }

        public virtual void Save(T data)
        {
            // A null object is ignored and nothing is queued.
            if (data == null)
            {
                return;
            }
            
            if (this.thread.IsBusy || this.waitingStates.Count > 0) // if busy save task
            {
                this.AddWaitingState(IOState.Saving);
                this.waitingSaveData = data;
            }
            else
            {
                this.threadCompleted = false;

                this.currentState = IOState.Saving;
                this.waitingStates.Add(IOState.Saving);
                this.threadSaveData = data;
                this.thread.DoWork += this.SavingThread;
                this.thread.RunWorkerAsync();
            }
        }

        protected virtual void SavingThread(object sender, DoWorkEventArgs eventArgs)
        {
            FileStream fStream = null;
            try
            {
                // File.Create overwrites any existing file. A failed write is only reported
                // through ErrorException, and the operation still completes, so OnSaved fires
                // anyway.
                fStream = File.Create(this.filePath);
                var bFormatter = new BinaryFormatter();
                bFormatter.Serialize(fStream, this.threadSaveData);
            }
            catch (Exception e)
            {
                if (this.ErrorException != null)
                {
                    this.ErrorException.Invoke(e.Message);
                }
            }
            finally
            {
                if (fStream != null)
                {
                    fStream.Flush();
                    fStream.Close();
                }
            }

            this.threadSaveData = null;
            this.threadCompleted = true;
        }
        public virtual bool Delete()
        {
            Debug.Log(this.filePath);
            try
            {
                // Runs immediately on the calling thread without waiting for queued work.
                // File.Delete does not throw for a missing file, so that case returns true.
                File.Delete(this.filePath);
                return true;
            }
            catch (Exception e)
            {
                if (this.ErrorException != null)
                {
                    this.ErrorException.Invoke(e.Message);
                }

                return false;
            }
        }
    }
}
