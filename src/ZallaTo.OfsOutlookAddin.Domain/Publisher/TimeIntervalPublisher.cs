/*
 * Wraps a fixed-period Rx timer so callers can register parameterless callbacks that run on each
 * tick, and stops every registration at once on Dispose.
 */
using System;
using System.Collections.Generic;
namespace ZallaTo.OfsOutlookAddin.Domain.Publisher
{
    public class TimeIntervalPublisher: IDisposable
    {
        /// <summary>
        /// Observable.Interval is cold, so each Subscribe call starts its own independent timer
        /// instead of sharing one tick sequence.
        /// </summary>
        private readonly IObservable<long> _observable;
        private readonly List<IDisposable> _observedList = new List<IDisposable>();

        public TimeIntervalPublisher(double intervalSeconds)
        {
            _observable = System.Reactive.Linq.Observable.Interval(TimeSpan.FromSeconds(intervalSeconds));
        }
        public IDisposable Subscribe(System.Action action)
        {   
            var observed = _observable.Subscribe(_ => {
                    action();
            });
            _observedList.Add(observed);
            return observed;
        }

        public void Dispose() {
            _observedList.ForEach(observed => observed.Dispose());
        }
    }
}
