using System;
using System.Collections.Generic;
using System.Threading;

namespace DrareNo
{
    /// <summary>
    /// Buffer threadsafe de tableaux d'octets comportant les opérations élementaires
    /// de changement de contenu.
    /// ByteBuffer est un tableau de tableaux d'octets.
    /// Avec la méthode Pop du thread de consomation, le premier octet arrivé en tête
    /// de tableau est envoyé en premier. L'ordre des octets à l'intérieur d'un tableau
    /// est donc respecté.
    /// Avec la méthode Push, l'octet est ajouté en queue. Avec la méthode Stack,
    /// l'octet est ajouté en tête.
    /// </summary>
    public class ByteBuffer
    {
        private List<Byte[]> _byteBuffers_;
        private Int64 _byteCount_;

        public ByteBuffer()
        {
            _byteBuffers_ = new List<byte[]>();
            _byteCount_ = 0;
        }

        public void Clear()
        {
            lock (_byteBuffers_)
            {
                _byteBuffers_.Clear();
                _byteCount_ = 0;
                // Wakes one waiting Pop. It finds the list still empty and waits again with a
                // fresh timeout.
                Monitor.Pulse(_byteBuffers_);
            }
        }

        public void Push(Byte[] b)
        {
            lock (_byteBuffers_)
            {
                _byteBuffers_.Add(b);
                _byteCount_ += b.Length;
                Monitor.Pulse(_byteBuffers_);
            }
        }

        public void Stack(Byte[] b)
        {
            lock (_byteBuffers_)
            {
                // Inserted at the head, so the next Pop returns this array before anything already
                // queued.
                _byteBuffers_.Insert(0, b);
                if (b != null)
                    _byteCount_ += b.Length;
                Monitor.Pulse(_byteBuffers_);
            }
        }

        private int timeout_ms = 1000;

        public Byte[] Pop()
        {
            Byte[] b;
            lock (_byteBuffers_)
            {
                // The loop re-checks after each wake because a pulse can come from Clear. Each
                // wake restarts the timeout, so the total wait can exceed PopTimeout.
                while (_byteBuffers_.Count == 0)
                {
                    // Returns null when nothing arrives within one wait period.
                    if (Monitor.Wait(_byteBuffers_, timeout_ms) == false)
                        return null;
                }
                b = _byteBuffers_[0];
                if (b != null)
                    _byteCount_ -= b.Length;
                _byteBuffers_.RemoveAt(0);
            }
            return (b);
        }

        /// <summary>
        /// Milliseconds passed to Monitor.Wait, so Timeout.Infinite (-1) makes Pop wait until data
        /// arrives.
        /// </summary>
        public int PopTimeout
        {
            get
            {
                return (timeout_ms);
            }
            set
            {
                timeout_ms = value;
            }
        }
    }
}
