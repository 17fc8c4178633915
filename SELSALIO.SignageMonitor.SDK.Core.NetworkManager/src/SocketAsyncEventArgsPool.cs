/*
 * Keeps SocketAsyncEventArgs objects in a last-in, first-out stack for reuse; Pop on an empty pool
 * throws InvalidOperationException.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;

namespace SELSALIO.SignageMonitor.SDK.Core.NetworkManager
{
    internal class SocketAsyncEventArgsPool
    {
        Stack<SocketAsyncEventArgs> _Pool;

        public SocketAsyncEventArgsPool(int capacity)
        {
            _Pool = new Stack<SocketAsyncEventArgs>(capacity);
        }

        public void Push(SocketAsyncEventArgs item)
        {
            _Pool.Push(item);
        }

        public SocketAsyncEventArgs Pop()
        {
            return _Pool.Pop();
        }

        public int Count
        {
            get { return _Pool.Count; }
        }

        /// <summary>
        /// Copies the stack and returns the first item whose AcceptSocket is the same reference as
        /// item's, or null.
        /// </summary>
        public SocketAsyncEventArgs Find(SocketAsyncEventArgs item)
        {
            var find = _Pool.ToList().Where(p => p.AcceptSocket == item.AcceptSocket);
            return find.ToList().Count > 0 ? find.First() : null;
        }
    }
}
