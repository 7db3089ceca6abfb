/*
 * Validates a license whenever a LicenseGuard instance is constructed, and hands out per-process
 * sequence numbers: a 32-bit counter and an 8-bit tag. Both are shared static state, guarded by
 * one lock object. Each starts at a random value on first use, then steps up by one per call and
 * wraps back to 1 after reaching its top value. The static constructor creates the lock and the
 * random source before any of these members can run.
 */
namespace Licensing {
	[global::System.ComponentModel.LicenseProvider(typeof(global::GuardLicenseProvider))]
	internal partial class LicenseGuard {
		private static object syncRoot;

		private static uint counter;

		private static byte tag;

		private static object random;

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private LicenseGuard() {
			// Validation comes first, so construction stops before ReportStatus and
			// InitializeInstance run if LicenseManager.Validate throws for a missing or invalid
			// license.
			ValidateLicense(TypeFromHandle(typeof(LicenseGuard).TypeHandle));
			ReportStatus();
			InitializeInstance(this);
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::System.Runtime.CompilerServices.SpecialName]
		public static uint GetCounter() {
			uint step = default(uint);
			object syncObject;
			// The same lock guards both counter and tag, so a GetCounter call and a GetTag call
			// never run their updates at the same time.
			EnterLock(syncObject = syncRoot);
			try {
				// A zero counter means it has not been seeded yet. Random.Next excludes its upper
				// bound, so the seed falls in 0 to 2147483646.
				if (counter == 0) {
					counter = ConvertToUInt32(NextRandom(random, 0, ConvertToInt32(2147483647)));
				}
				// Resetting to 0 before the increment makes the sequence go from 2147483647 back
				// to 1. A seed of 0 also yields 1, so this method returns values from 1 to
				// 2147483647 only.
				if (counter == 2147483647u) {
					counter = 0u;
				}
				step = 1u;
				counter += step;
			} finally {
				ExitLock(syncObject);
			}
			return counter;
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::System.Runtime.CompilerServices.SpecialName]
		public static byte GetTag() {
			byte step = default(byte);
			object syncObject;
			EnterLock(syncObject = syncRoot);
			try {
				// Works like GetCounter on a byte range: the seed falls in 0 to 254, and 255 wraps
				// to 0 and then 1, so results run from 1 to 255.
				if (tag == 0) {
					tag = IntToByte(NextRandom(random, 0, ByteToInt(255)));
				}
				if (tag == 255) {
					tag = 0;
				}
				step = 1;
				tag += step;
			} finally {
				ExitLock(syncObject);
			}
			return tag;
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static LicenseGuard() {
			// Runs the startup helper before the fields are set. GetCounter and GetTag rely on
			// syncRoot and random being non-null.
			ReportStatus();
			syncRoot = new object();
			counter = 0u;
			tag = 0;
			random = new global::System.Random();
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static global::System.Type TypeFromHandle(global::System.RuntimeTypeHandle d) {
			return global::System.Type.GetTypeFromHandle(d);
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void ValidateLicense(global::System.Type d) {
			global::System.ComponentModel.LicenseManager.Validate(d);
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void ReportStatus() {
			global::StartupServices.StartupHelper.Initialize();
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool AlwaysTrue() {
			return true;
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool AlwaysFalse() {
			return false;
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void EnterLock(object d) {
			global::System.Threading.Monitor.Enter(d);
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int ConvertToInt32(int d) {
			return global::System.Convert.ToInt32(d);
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int NextRandom(object d, int e, int o) {
			// The upper bound o is exclusive, as in Random.Next.
			return ((global::System.Random)d).Next(e, o);
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static uint ConvertToUInt32(int d) {
			return global::System.Convert.ToUInt32(d);
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void ExitLock(object d) {
			global::System.Threading.Monitor.Exit(d);
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int ByteToInt(byte d) {
			return global::System.Convert.ToInt32(d);
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static byte IntToByte(int d) {
			// Convert.ToByte throws OverflowException for values outside 0 to 255. GetTag only
			// passes values from 0 to 254.
			return global::System.Convert.ToByte(d);
		}
	}
}
