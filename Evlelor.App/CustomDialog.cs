/*
 * Builds Android alert dialogs that go through Synchronizer.ModalDialogsLock. Each show method
 * takes the write lock before displaying the dialog, and the button handlers and the cancel event
 * each release it if it is still held. ShowDialog has an optional cancel button and custom labels,
 * while ShowAlrert has only OK.
 */
using System;
using Android.Content;
using Android.App;

namespace Evlelor.App {
    public class CustomDialog {
        public CustomDialog () {
        }

        //This method will display a Dialog Message on the screen. 
        public static void ShowDialog(Context context, string titleText, string messageText, bool showCanel, Action okAction, Action cancelAction, string okText="OK", string cancelText = "Отмена"){
            AlertDialog.Builder alert = new AlertDialog.Builder(context);                
			alert.SetTitle (titleText);
			alert.SetMessage (messageText);
			// The lock is released before the caller's action runs, so an action that shows
			// another dialog finds it already free.
			alert.SetPositiveButton (okText, (s, e1) => {				
                alert.Dispose();
				if (Evlelor.Core.Synchronizer.ModalDialogsLock.IsWriteLockHeld) {
					Evlelor.Core.Synchronizer.ModalDialogsLock.ExitWriteLock ();
				}
				if (okAction != null) {
					okAction.Invoke ();
				}       		
			});
			 
			if (showCanel) {
				alert.SetNegativeButton (cancelText, (s, e1) => {
                    alert.Dispose();
					if (Evlelor.Core.Synchronizer.ModalDialogsLock.IsWriteLockHeld) {
						Evlelor.Core.Synchronizer.ModalDialogsLock.ExitWriteLock ();
					}
					if (cancelAction != null) {
						cancelAction.Invoke ();
					}
				});
			}
			// With Timeout.Infinite this call never times out. The handlers and the cancel event
			// check IsWriteLockHeld first, so whichever runs releases the lock once and the others
			// skip it.
			Core.Synchronizer.ModalDialogsLock.TryEnterWriteLock (System.Threading.Timeout.Infinite);
			alert.Show ().CancelEvent += (s, e1) => { if (Evlelor.Core.Synchronizer.ModalDialogsLock.IsWriteLockHeld) Evlelor.Core.Synchronizer.ModalDialogsLock.ExitWriteLock (); };
         }

         //This method will display a Alert Message on the screen with just OK button
		public static void ShowAlrert(Context context, string titleText, string alertText, Action okAction = null)
        {
         AlertDialog.Builder alert = new AlertDialog.Builder(context);
         alert.SetTitle(titleText);
         alert.SetMessage(alertText);
         alert.SetPositiveButton("OK", (s, e) => {
             alert.Dispose();
             if (Evlelor.Core.Synchronizer.ModalDialogsLock.IsWriteLockHeld) {
					Evlelor.Core.Synchronizer.ModalDialogsLock.ExitWriteLock ();
			}
			if (okAction != null) {
				okAction.Invoke ();
			}});
         Core.Synchronizer.ModalDialogsLock.TryEnterWriteLock(System.Threading.Timeout.Infinite);
         alert.Show().CancelEvent += (s, e) => { if (Evlelor.Core.Synchronizer.ModalDialogsLock.IsWriteLockHeld) Evlelor.Core.Synchronizer.ModalDialogsLock.ExitWriteLock (); };
        }
    }
}
