/*
 * Forwards a data dictionary to the selected IValidationService, reporting ServiceNotAvailable
 * through errorCallback when none is selected. Both callbacks default to null, so a caller that
 * passes neither gets no feedback at all.
 */
using System;
using System.Collections.Generic;

namespace EldeTo.Validation
{
	public class ValidationService : BaseService<IValidationService>
	{
		public static void Validate(Dictionary<string, string> data, Action<ValidationResult> resultCallback = null, Action<ServiceError> errorCallback = null)
		{
			if (BaseService<IValidationService>.Current!=null) 
				BaseService<IValidationService>.Current.Validate(data, resultCallback, errorCallback);
			else if (errorCallback!=null)
				errorCallback(new ServiceError()
				              { 
					ErrorCode = ServiceErrorCode.ServiceNotAvailable, 
					ErrorMessage = "Validation service not selected." 
				});
		}
		
		public static bool IsValidated(string itemId)
		{
			return false;
		}
	}

	public class ValidationResult
	{
		public string TransactionId;
		public string ItemId;
	}
}
