/*
 * Pairs a stored value with an optional UTC expiry; LocalStore treats null as never expiring.
 */
using System;

namespace TorlaVex.Models
{
    public class DataWrapper<T>
    {
        public T Value { get; set; }

        public DateTime? ExpiryTime { get; set; }
    }
}
