// Stand-in for Rhino.Mocks, which NuGet here does not serve: record and replay of interface mocks with
// the members that the tests call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Rhino.Mocks
{
    /// <summary>
    /// Makes mocks that record the calls made on them while recording, and in playback answer only
    /// those calls, each once.
    /// </summary>
    public class MockRepository
    {
        internal static Expectation LastCall;

        private readonly List<Expectation> expectations = new List<Expectation>();
        private bool replaying;

        public T CreateMock<T>()
        {
            T mock = DispatchProxy.Create<T, MockProxy>();
            ((MockProxy)(object)mock).Repository = this;
            return mock;
        }

        public IDisposable Record()
        {
            return new Scope(() => replaying = true);
        }

        public IDisposable Playback()
        {
            return new Scope(() =>
            {
                Expectation missed = expectations.FirstOrDefault(e => !e.Used);
                if (missed != null)
                    throw new InvalidOperationException("Expected call to " + missed.Method.Name + " was not made");
            });
        }

        internal object Call(object mock, MethodInfo method, object[] args)
        {
            if (!replaying)
            {
                LastCall = new Expectation { Mock = mock, Method = method, Args = args };
                expectations.Add(LastCall);
                return method.ReturnType.IsValueType ? Activator.CreateInstance(method.ReturnType) : null;
            }

            Expectation match = expectations.FirstOrDefault(e => !e.Used && e.Mock == mock && e.Method == method && e.Args.SequenceEqual(args));
            if (match == null)
                throw new InvalidOperationException("Unexpected call to " + method.Name + "(" + string.Join(", ", args) + ")");

            match.Used = true;
            return match.Value;
        }

        private class Scope : IDisposable
        {
            private readonly Action onDispose;

            public Scope(Action onDispose)
            {
                this.onDispose = onDispose;
            }

            public void Dispose()
            {
                onDispose();
            }
        }
    }

    /// <summary>
    /// The proxy behind each mock, handing its calls to the repository.
    /// </summary>
    public class MockProxy : DispatchProxy
    {
        internal MockRepository Repository;

        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            return Repository.Call(this, targetMethod, args);
        }
    }

    internal class Expectation
    {
        public object Mock;
        public MethodInfo Method;
        public object[] Args;
        public object Value;
        public bool Used;
    }

    public static class Expect
    {
        /// <summary>
        /// Takes the call just recorded; the value passed is the default that recording answered.
        /// </summary>
        public static MethodOptions<T> Call<T>(T value)
        {
            return new MethodOptions<T>(MockRepository.LastCall);
        }
    }

    public class MethodOptions<T>
    {
        private readonly Expectation expectation;

        internal MethodOptions(Expectation expectation)
        {
            this.expectation = expectation;
        }

        public void Return(T value)
        {
            expectation.Value = value;
        }
    }
}
