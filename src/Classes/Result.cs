/*
 * Represents the outcome of an operation as success or failure with an error message; the generic
 * form also carries a value that can be read only on success. The static Ok and Fail factories
 * build both forms. The protected constructors enforce that a success has an error of exactly
 * string.Empty and that a failure has some other error text.
 */
using System;

namespace ActiveReports_Viewer.Classes
{
    public class Result
    {
        public bool IsSuccess { get; }

        public bool IsFailure => !IsSuccess;

        public string Error { get; }

        protected Result(bool isSuccess, string error)
        {
            // A success must carry exactly string.Empty, so a success with a null error also
            // throws here, because null is not equal to string.Empty.
            if (isSuccess && error != string.Empty)
            {
                throw new InvalidOperationException();
            }

            // A failure only throws when its error equals string.Empty, so a null message passed
            // to Fail is accepted.
            if (!isSuccess && error == string.Empty)
            {
                throw new InvalidOperationException();
            }

            IsSuccess = isSuccess;
            Error = error;
        }

        public static Result Fail(string message)
        {
            return new Result(false, message);
        }

        public static Result<T> Fail<T>(string message)
        {
            // A failed generic result stores default(T), which Value never hands out.
            return new Result<T>(default(T), false, message);
        }

        public static Result Ok()
        {
            return new Result(true, string.Empty);
        }

        public static Result<T> Ok<T>(T value)
        {
            return new Result<T>(value, true, string.Empty);
        }
    }

    public class Result<T> : Result
    {
        private readonly T value;

        public T Value
        {
            get
            {
                // Reading Value on a failure throws, so callers check IsSuccess or IsFailure
                // first.
                if (!IsSuccess)
                {
                    throw new InvalidOperationException();
                }

                return value;
            }
        }

        /// <summary>
        /// This is protected internal so that the base class factories Ok&lt;T&gt; and
        /// Fail&lt;T&gt; can construct it.
        /// </summary>
        protected internal Result(T value, bool isSuccess, string error)
            : base(isSuccess, error)
        {
            this.value = value;
        }
    }
}
