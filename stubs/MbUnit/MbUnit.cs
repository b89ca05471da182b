// Stand-in for MbUnit.Framework, which NuGet here does not serve: the attributes and asserts that the
// tests use, handing the running on to NUnit. The test project compiles this file itself, since the
// NUnit engine only runs an assembly that references nunit.framework.
using System;

using NUnit.Framework.Interfaces;
using NUnit.Framework.Internal;
using NUnit.Framework.Internal.Commands;

namespace MbUnit.Framework
{
    public class TestFixtureAttribute : NUnit.Framework.TestFixtureAttribute
    {
    }

    public class TestAttribute : NUnit.Framework.TestAttribute
    {
    }

    public class SetUpAttribute : NUnit.Framework.SetUpAttribute
    {
    }

    public class TearDownAttribute : NUnit.Framework.TearDownAttribute
    {
    }

    /// <summary>
    /// Passes the test only when it throws an ArgumentNullException.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ExpectedArgumentNullExceptionAttribute : NUnit.Framework.NUnitAttribute, IWrapTestMethod
    {
        public TestCommand Wrap(TestCommand command)
        {
            return new ExpectedExceptionCommand(command);
        }

        private class ExpectedExceptionCommand : DelegatingTestCommand
        {
            public ExpectedExceptionCommand(TestCommand innerCommand)
                : base(innerCommand)
            {
            }

            public override TestResult Execute(TestExecutionContext context)
            {
                Exception thrown = null;

                try
                {
                    innerCommand.Execute(context);
                }
                catch (Exception exception)
                {
                    thrown = exception is NUnitException ? exception.InnerException : exception;
                }

                if (thrown is ArgumentNullException)
                    context.CurrentResult.SetResult(ResultState.Success);
                else
                    context.CurrentResult.SetResult(ResultState.Failure, "Expected ArgumentNullException, but " + (thrown == null ? "nothing was thrown" : "got " + thrown));

                return context.CurrentResult;
            }
        }
    }

    public static class Assert
    {
        public static void AreEqual(object expected, object actual)
        {
            Check(object.Equals(expected, actual), "Expected <" + expected + "> but was <" + actual + ">");
        }

        public static void IsTrue(bool condition)
        {
            Check(condition, "Expected true but was false");
        }

        public static void IsNotNull(object value)
        {
            Check(value != null, "Expected a value but was null");
        }

        public static void GreaterThan(int left, int right)
        {
            Check(left > right, "Expected " + left + " to be greater than " + right);
        }

        public static void GreaterEqualThan(int left, int right)
        {
            Check(left >= right, "Expected " + left + " to be greater than or equal to " + right);
        }

        private static void Check(bool condition, string message)
        {
            if (!condition)
                throw new NUnit.Framework.AssertionException(message);
        }
    }
}
