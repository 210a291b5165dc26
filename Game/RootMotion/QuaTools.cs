/*
 * Quaternion helpers plus a warning logger that fires at most once.
 */
using UnityEngine;

namespace RootMotion {
	public static class QuaTools {

		// Gets the rotation around axis to rotate the vector 'from' to 'to'
		public static Quaternion FromToAroundAxis(Vector3 fromDirection, Vector3 toDirection, Vector3 axis) {
			// Takes the angle of the shortest rotation between the directions and reapplies it
			// around the given axis. It flips the sign when that rotation's own axis points away,
			// so a 90 degree turn whose axis opposes 'axis' becomes -90 around 'axis'.
			Quaternion fromTo = Quaternion.FromToRotation(fromDirection, toDirection);
			float angle = 0f;
			Vector3 tmpAxis = Vector3.zero;
			fromTo.ToAngleAxis(out angle, out tmpAxis);

			float dot = Vector3.Dot (tmpAxis, axis);
			if (dot < 0f) angle = -angle;

			return Quaternion.AngleAxis(angle, axis);
		}

		// Returns the axisConvert of the specified rotatioln.
		public static Quaternion GetAxisConvert(Quaternion localSpace, Quaternion rotation) {
			// Equals Inverse(rotation) * localSpace, so ConvertAxis(rotation, result) gives back
			// localSpace.
			return Quaternion.Inverse(Quaternion.Inverse(localSpace) * rotation);
		}

		// Converts the axis of 'rotation' by 'axisConvert'
		public static Quaternion ConvertAxis(Quaternion rotation, Quaternion axisConvert) {
			return rotation * axisConvert;
		}

	}

	public static class Warning {

		/// <summary>
		/// Shared by both overloads, so after the first message every later call is silent until
		/// this is set to false again.
		/// </summary>
		public static bool logged = false;

		public delegate void Logger(string message);

		public static void Log(string message, Logger logger, bool logInEditMode = false) {
			// Outside play mode nothing logs unless logInEditMode is true; with a null logger the
			// message is dropped but the flag is still set.
			if (!logInEditMode && !Application.isPlaying) return;
			if (logged) return;
			if (logger != null) logger(message);
			logged = true;
		}

		public static void Log(string message, Transform context, bool logInEditMode = false) {
			if (!logInEditMode && !Application.isPlaying) return;
			if (logged) return;
			Debug.LogWarning(message, context);
			logged = true;
		}
	}
}
