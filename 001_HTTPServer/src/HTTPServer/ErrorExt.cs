/*
 * Extension helpers that classify Error values and map exceptions to them.
 */
using System;

namespace HTTPServer {
	public static class ErrorExt {
		public static bool IsNone(this Error _this) {
			return _this == Error.None;
		}
	
		public static bool IsCommonError(this Error _this) {
			// Relies on enum order: every value below UserErrors counts as common, and the rest as
			// user errors.
			return _this < Error.UserErrors;
		}

		public static bool IsUserError(this Error _this) {
			return _this >= Error.UserErrors;
		}

		public static Error GetErrorType(this Exception _this) {
			// Only Answer.Exception carries an Error; any other exception maps to UnknownError.
			Answer.Exception hosException = _this as Answer.Exception;
			if (hosException != null) {
				return hosException.Type;
			} else {
				return Error.UnknownError;
			}
		}

		public static bool NeedShowAssert(this Error _this) {
			// Returns false only for these six codes; every other value, Error.None included,
			// gives true.
			return (_this != Error.NoFacebookID) && 
				   (_this != Error.ActualOfflineDB) && 
				   (_this != Error.NoPlayersNewSeason) &&
				   (_this != Error.NoNewURL) &&
				   (_this != Error.SaveDataWarning) &&
				   (_this != Error.NoActualPromotions);
		}
	}
}
