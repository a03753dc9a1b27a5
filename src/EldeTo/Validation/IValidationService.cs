/*
 * Declares a validation service that checks a string dictionary and reports through callbacks.
 */
using System;
using System.Collections.Generic;

namespace EldeTo.Validation
{
    public interface IValidationService : IBaseService
    {
        void Validate(Dictionary<string, string> data, Action<ValidationResult> resultCallback, Action<ServiceError> errorCallback);
    }
}
