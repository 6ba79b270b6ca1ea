/*
 * Exposes a single process-wide reader-writer lock for shared coordination.
 */
using System.Threading;
using System.Data.Common;

namespace Evlelor.Core
{
	public static class Synchronizer{		
		public static ReaderWriterLockSlim ModalDialogsLock = new ReaderWriterLockSlim ();
	}
}
