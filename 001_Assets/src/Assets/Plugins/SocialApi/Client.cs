using System;
using System.Threading;
using System.Collections.Generic;

using UnityEngine;

namespace Veltalia.SocialApi {
    /// <summary>
    /// Social API Client encapsulates all integration with the Social API.
    ///
    /// Calls are queued and processed in a separate thread to avoid blocking the main
    /// thread except to dispatch return values. The dispatched return values are received
    /// the next time Poll() is called and only from the main thread.
    ///
    /// </summary>
    public abstract class Client : _ClientBase {

        /// <summary>
        /// Created in the constructor and replaced on every Reset. Only _threadProc runs on it, and
        /// only one such thread exists at a time.
        /// </summary>
        Thread _processThread = null;
        /// <summary>
        /// Wakes the worker when a request is queued. It is only set under the _requestQueue lock,
        /// so a wake-up cannot slip in between the worker's empty check and its wait.
        /// </summary>
        ManualResetEvent _hasWork  = new ManualResetEvent(false);

        /// <summary>
        /// Written from the main thread and from the worker thread (retry and callback hops), so
        /// every access outside Reset takes its lock.
        /// </summary>
        Queue<Action> _requestQueue  = new Queue<Action>();
        /// <summary>
        /// Filled by the worker thread and drained by Poll on the main thread.
        /// </summary>
        Queue<Action> _dispatchQueue = new Queue<Action>();

        /// <summary>
        /// Read and written only on the main thread: in the public calls, and in dispatches run by
        /// Poll. It is not volatile for that reason.
        /// </summary>
        bool _operationInProgress = false;
        /// <summary>
        /// Volatile because the worker loop reads it while another thread sets it.
        /// </summary>
        volatile bool _stopping = false;

        public Client() {
            _startProcessThread();
        }

        ~Client() {
            _stopProcessThread();
        }

        // Implement these and use them to communicate with the developer via callbacks

        public abstract void OnCriticalError();
        public abstract void OnTemporaryError(Action retryAct);
        public abstract void OnConnectionLost(Action retryAct);
        public abstract void OnSessionLost(Action retryAct);
        public abstract void OnSessionExpired(Action retryAct);
        public abstract void OnOperationWasInProgress();
        public abstract void OnAccountMerge(List<MergeGame> gameList, Action<List<MergeGameOption>> merge);

        // This function must be overriden and implemented by the social api host user to
        // retrieve facebook info from facebook authorization.

        /// <summary>
        /// Authenticates access to Facebook through the device and returns credentials if successful.
        /// </summary>
        /// <param name="callback"> the `callback` will be invoked if the method is successful in a separate thread.
        /// The `callback` must return the token info in the form of string references for the Facebook ID,
        /// Facebook Token, and the user's first name and last name. </param>
        public virtual void AuthFacebook( Action< string, string, string, string > callback ) {}

        /// <summary>
        /// Request Facebook Friends.
        /// </summary>
        /// <param name="callback"> the `callback` will be invoked if the method is successful in a separate thread.
        /// The `callback` returns a list of strings of the Facebook IDs of the user's friends that also play the game. </param>
        public virtual void RequestFacebookFriends( Action< List< string > > callback ) {}

        // Process Thread Management

        void _startProcessThread() {
            // Background thread, so a request stuck here does not keep the process alive on exit.
            _processThread = new Thread (() => { _threadProc(); });
            _processThread.Name = "SocialApi";
            _processThread.IsBackground = true;
            _processThread.Start ();
        }

        void _stopProcessThread() {
            // The flag must be set before the wake-up below. Otherwise the worker could run the
            // no-op and go back to waiting with the flag still clear.
            _stopping = true;
            // No-op request that only sets _hasWork, so a worker blocked in WaitOne rechecks
            // _stopping.
            _EnqueueRequest (() => {});
            // Blocks until the request the worker is running returns. Calling this from the worker
            // thread itself never returns.
            _processThread.Join();
            // Cleared so the next thread's loop runs. This is safe only once Join has returned.
            _stopping = false;
            _processThread = null;
        }

        void _threadProc() {
            while (!_stopping) {
                Action request = null;
                lock(_requestQueue) {
                    // Reset happens inside the lock, before the count check. A Set from
                    // _EnqueueRequest therefore lands either before the check, so the item is
                    // seen, or after the Reset, so WaitOne returns.
                    _hasWork.Reset();
                    if (_requestQueue.Count > 0) {
                        request = _requestQueue.Dequeue();
                    }
                }

                if (request != null) {
                    try {
                        // Requests run one at a time in queue order.
                        request();
                    } catch(Exception e) {
                        // Logged and swallowed so one failing request does not end the loop. That
                        // request's success or failure callbacks are then never dispatched.
                        Debug.Log("Unhandled Exception in SocialApi Thread: " + e);
                    }
                } else {
                    _hasWork.WaitOne();
                }
            }
        }

        void _EnqueueRequest(Action request) {
            lock(_requestQueue) {
                _requestQueue.Enqueue(request);
                _hasWork.Set();
            }
        }

        void _EnqueueDispatch(Action dispatch) {
            lock(_dispatchQueue) {
                _dispatchQueue.Enqueue(dispatch);
            }
        }

        /// <summary>
        /// Begins an operation operation if one is not in progress
        /// </summary>
        /// <param name="operationName">The name of the operation</param>
        bool _BeginOperation(string operationName) {
            // Only one gated operation may run at a time. A second call is dropped, and neither of
            // its callbacks is ever invoked.
            if (_operationInProgress) {
                Debug.LogError("Attempted to call multiple operations simultaneously!");
                OnOperationWasInProgress();
                return false;
            }

            _operationInProgress = true;
            return true;
        }

        /// <summary>
        /// Ends the current operation
        /// </summary>
        void _EndOperation() {
            // Logs but still clears, so an unmatched end leaves the flag false rather than
            // throwing.
            if (!_operationInProgress) {
                Debug.LogError("Attempted to end operation without one running");
            }

            _operationInProgress = false;
        }

        #region Overrides

        /// <summary>
        /// Handles an account merge request by invoking the OnAccountMerge callback on the dispatch thread
        /// </summary>
        protected override void _OnAccountMerge(List<MergeGame> gameList, Action<List<MergeGameOption>> merge) {
            // Two thread hops. OnAccountMerge runs on the main thread during Poll, and the
            // developer's answer is sent back to the worker so merge runs there.
            _EnqueueDispatch (() => {
                OnAccountMerge(gameList, (mergeList) => {
                    _EnqueueRequest(() => merge( mergeList ));
                });
            });
        }

        /// <summary>
        /// Authenticates access to Facebook through the device and sends credentials to the request thread if successful.
        /// </summary>
        /// <param name="callback"> the `callback` will be invoked if the method is successful in a separate thread.
        /// The `callback` must return the token info in the form of string references for the Facebook ID,
        /// Facebook Token, and the user's first name and last name. </param>
        protected override void _AuthFacebook (Action< string, string, string, string > callback){
            // The device login runs on the main thread via Poll. Its result is handed back to the
            // worker thread before the callback runs.
            _EnqueueDispatch (() => {
                AuthFacebook ((fbId, fbTkn, fname, lname) => {
                    _EnqueueRequest(() => callback(fbId, fbTkn, fname, lname));
                });
            });
        }

        /// <summary>
        /// Request Facebook Friends.
        /// </summary>
        /// <param name="callback"> the `callback` will be invoked if the method is successful in a separate thread.
        /// The `callback` returns a list of strings of the Facebook IDs of the user's friends that also play the game. </param>
        protected override void _RequestFacebookFriends (Action< List<string> > callback){
            // Same two hops as _AuthFacebook.
            _EnqueueDispatch (() => {
                RequestFacebookFriends ((friendsList) => {
                    _EnqueueRequest(() => callback(friendsList));
                });
            });
        }

        /// <summary>
        /// Handles a critical error (i.e generally outdated client or hacking) by invoking the critical
        /// error callback on the dispatch thread.
        /// </summary>
        protected override void _CriticalError() {
            _EnqueueDispatch (() => {
                // Runs inside Poll on the main thread, which Reset requires. Clearing the dispatch
                // queue here also drops every dispatch still queued behind this one.
                Reset();
                OnCriticalError();
            });
        }

        /// <summary>
        /// Handles a temporary error by invoking the temporary error callback on the dispatch thread.
        /// </summary>
        /// <param name="retry">The Action the worker thread should perform to retry</param>
        protected override void _TemporaryError(Action retry) {
            // The developer decides when to retry, or whether to at all. Calling retryAct only
            // queues the retry on the worker thread.
            _EnqueueDispatch (() => OnTemporaryError (() => _EnqueueRequest(() => retry())));
        }

        /// <summary>
        /// Handles a session lost by invoking the session lost callback on the dispatch thread.
        /// </summary>
        /// <param name="retry">The Action the worker thread should perform to retry</param>
        protected override void _SessionLost(Action retry) {
            _EnqueueDispatch (() => OnSessionLost (() => _EnqueueRequest(() => retry())));
        }

        /// <summary>
        /// Handles a session expired by invoking the session expired callback on the dispatch thread.
        /// </summary>
        protected override void _SessionExpired(Action retry) {
            _EnqueueDispatch (() => OnSessionExpired (() => _EnqueueRequest(() => retry())));
        }

        #endregion

        #region Properties

        /// <summary>
        /// Indicates whether an operation is in progress
        /// </summary>
        public bool IsOperationInProgress { get { return _operationInProgress; } }

        #endregion

        #region Operations

        /// <summary>
        /// Resets the client such that all further operations will wait for a GetUUID() to complete.
        /// </summary>
        public void Reset() {
            // The worker is stopped and joined first, so nothing touches either queue while they
            // are cleared without locks. Must not be called from a request running on the worker.
            _stopProcessThread ();
            // Drops pending requests, including the wake-up no-op. Callbacks of operations in
            // flight are never invoked.
            _requestQueue.Clear ();
            _dispatchQueue.Clear ();

            // Cleared directly because the dispatch that would have called _EndOperation was just
            // discarded.
            _operationInProgress = false;

            base.Reset ();

            // The new thread starts last, so no queued work runs before base.Reset has finished.
            _startProcessThread ();
        }

        /// <summary>
        /// Poll for callbacks to be invoked. This function must be called from the main thread.
        /// </summary>
        public virtual void Poll() {
            // Dispatch any responses from the thread
            for (;;) {
                Action dispatch = null;
                // Only the dequeue is under the lock. The dispatch runs outside it, so the worker
                // can keep queueing and a dispatch may queue more without deadlock.
                lock(_dispatchQueue) {
                    if (_dispatchQueue.Count > 0) {
                        dispatch = _dispatchQueue.Dequeue();
                    }
                }

                if (dispatch != null) {
                    // Items queued while Poll runs are picked up in this same loop, so Poll
                    // returns only once the queue is seen empty.
                    dispatch();
                } else {
                    break;
                }
            }
        }

        /// <summary>
        /// Sends a verify apple receipt request
        /// </summary>
        /// <param name="receipt">The receipt to verify</param>
        new public void VerifyAppleReceipt(string receipt, Action<string, string, int> success) {
            // Not gated by _BeginOperation, so it can be queued while a tracked operation is
            // pending. No failure path is dispatched.
            _EnqueueRequest (() => base.VerifyAppleReceipt(receipt, (bundleId, productSku, quantity) => {
                _EnqueueDispatch(() => success(bundleId, productSku, quantity));
            }));
        }

        /// <summary>
        /// Sends a get UUID request
        /// </summary>
        /// <param name="success">The callback to be invoked on success</param>
        /// <param name="failed">The callback to be invoked on failure</param>
        new public void GetUuid(Action<string> success, Action< ClientError > failed) {
            if (!_BeginOperation("GetUuid"))
                return;

            // In each gated operation, _EndOperation runs before the user callback. That lets the
            // callback start the next gated operation without being rejected.
            _EnqueueRequest (() => base.GetUuid(
                (uuid) => {
                    _EnqueueDispatch(() => {
                        _EndOperation();
                        success(uuid);
                    });
                },
                (error) => {
                    _EnqueueDispatch(() => {
                        _EndOperation();
                        failed(error);
                    });
                }
            ));
        }

        /// <summary>
        /// Sends a get time request
        /// </summary>
        /// <param name="success">The callback to be invoked on success</param>
        /// <param name="failed">The callback to be invoked on failure</param>
        new public void GetTimeSpan(Action<TimeSpan> success, Action< ClientError > failed) {
            // Not gated, like GetTime and the friend and gift calls. These only queue behind
            // whatever is already waiting.
            _EnqueueRequest (() => base.GetTimeSpan(
                (timeDelta) => {
                    _EnqueueDispatch(() => success(timeDelta));
                },
                (error) => { _EnqueueDispatch(() => failed(error)); }
            ));
        }

        /// <summary>
        /// Sends a get time request
        /// </summary>
        /// <param name="success">The callback to be invoked on success</param>
        /// <param name="failed">The callback to be invoked on failure</param>
        new public void GetTime(Action<DateTime> success, Action< ClientError > failed) {
            _EnqueueRequest (() => base.GetTime(
                (time) => {
                    _EnqueueDispatch(() => success(time));
                },
                (error) => { _EnqueueDispatch(() => failed(error)); }
            ));
        }

        /// <summary>
        /// Sends a login operation request
        /// </summary>
        /// <param name="success">The callback to be invoked on success</param>
        /// <param name="failed">The callback to be invoked on failure</param>
        new public void Login(Action<string> success, Action< ClientError > failed) {
            if (!_BeginOperation("Login"))
                return;

            _EnqueueRequest (() => base.Login(
                (uuid) => {
                    _EnqueueDispatch(() => {
                        _EndOperation();
                        success(uuid);
                    });
                },
                (error) => {
                    _EnqueueDispatch(() => {
                        _EndOperation();
                        failed(error);
                    });
                }
            ));
        }

        /// <summary>
        /// Sends a persist account operation request
        /// </summary>
        /// <param name="success">The callback to be invoked on success</param>
        new public void PersistAccount(Action success) {
            // Only a success path exists. The operation stays in progress until that dispatch
            // arrives or Reset clears it.
            if (!_BeginOperation("PersistAccount"))
                return;

            _EnqueueRequest (() => base.PersistAccount(
                () => {
                    _EnqueueDispatch(() => {
                        _EndOperation();
                        success();
                    });
                }
            ));
        }

        /// <summary>
        /// Sends a link facebook request
        /// </summary>
        /// <param name="fbid">The Facebook id is from the facebook login</param>
        /// <param name="fbtkn">The Facebook token is from the facebook login</param>
        /// <param name="success">The callback to be invoked on success</param>
        /// <param name="failed">The callback to be invoked on failure</param>
        new public void LinkFacebook(string fbid, string fbtkn, string fname, string lname, Action success, Action<ClientError> failed) {
            if (!_BeginOperation("LinkFacebook"))
                return;

            _EnqueueRequest (() => base.LinkFacebook(fbid, fbtkn, fname, lname,
                () => {
                    _EnqueueDispatch(() => {
                        _EndOperation();
                        success();
                    });
                },
                (error) => {
                    _EnqueueDispatch(() => {
                        _EndOperation();
                        failed(error);
                    });
                }
            ));
        }

        /// <summary>
        /// Sends a redeemption code request
        /// </summary>
        /// <param name="promoKey">The promo code key</param>
        /// <param name="success">The callback to be invoked on success</param>
        new public void GetPromoCode(string promoKey, Action<string> success) {
            _EnqueueRequest (() => base.GetPromoCode(promoKey,
                (promoCode) => {
                    _EnqueueDispatch(() => success(promoCode));
                }
            ));
        }

        /// <summary>
        /// Sends a star save operation request
        /// </summary>
        /// <param name="data">The object to be saved; will be serialized into JSON</param>
        /// <param name="success">The callback to be invoked on success</param>
        /// <param name="failed">The callback to be invoked on failure</param>
        new public void SaveGameData(object data, Action success, Action<ClientError> failed) {
            if (!_BeginOperation ("SaveGameData"))
                return;

            _EnqueueRequest (() => base.SaveGameData(data,
                () => {
                    _EnqueueDispatch(() => {
                        _EndOperation ();
                        success ();
                    });
                },
                (error) => {
                    _EnqueueDispatch(() => {
                        _EndOperation ();
                        failed (error);
                    });
                }
            ));
        }

        /// <summary>
        /// Sends a star load operation request
        /// </summary>
        /// <param name="success">The callback to be invoked on success</param>
        /// <param name="failed">The callback to be invoked on failure</param>
        new public void GetGameData(Action<object, bool> success, Action<ClientError> failed) {
            if (!_BeginOperation ("GetGameData"))
                return;

            _EnqueueRequest (() => base.GetGameData(
                (saveData, isModified) => {
                    _EnqueueDispatch(() => {
                        _EndOperation();
                        success(saveData, isModified);
                    });
                },
                (error) => {
                    _EnqueueDispatch(() => {
                        _EndOperation ();
                        failed (error);
                    });
                }
            ));
        }

        /// <summary>
        /// Sends a get all friend ids
        /// </summary>
        /// <param name="success">The callback to be invoked when the request is successful.</param>
        new public void GetFriends(Action<List<Friend>> success) {
            _EnqueueRequest (() => base.GetFriends(
                (friends) => {
                    _EnqueueDispatch(() => {
                        success(friends);
                    });
                }
            ));
        }

        /// <summary>
        /// Sends a get all gifts
        /// </summary>
        /// <param name="success">The callback to be invoked when the request is successful.</param>
        new public void GetGifts(Action<List<Gift>> success) {
            _EnqueueRequest (() => base.GetGifts(
                (gifts) => {
                    _EnqueueDispatch(() => {
                        success(gifts);
                    });
                }
            ));
        }

        /// <summary>
        /// Sends a send gift data
        /// </summary>
        /// <param name="success">The callback to be invoked when the request is successful.</param>
        new public void SendGift(int friendId, TimeSpan expireAfter, object giftData, Action success) {
            _EnqueueRequest (() => base.SendGift(friendId, expireAfter, giftData,
                () => {
                    _EnqueueDispatch(() => success());
                }
            ));
        }

        /// <summary>
        /// Sends a remove gift data
        /// </summary>
        /// <param name="success">The callback to be invoked when the request is successful.</param>
        new public void RemoveGift(int giftId, Action success) {
            _EnqueueRequest (() => base.RemoveGift(giftId,
                () => {
                    _EnqueueDispatch(() => success());
                }
            ));
        }

        /// <summary>
        /// Sends a set uuid request.
        /// </summary>
        /// <param name="UUID"> a UUID to identify a user that overrides the internally set UUID.</param>
        new public void SetUUID(string UUID) {
            // Calls base directly on the calling thread instead of the request queue. It is not
            // ordered with requests still waiting there.
            base.SetUUID (UUID);
        }

        #endregion
    }
}
