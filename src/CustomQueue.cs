/*
 * FIFO queue over a List: Enqueue appends, and Dequeue removes index 0 and returns default(T) when
 * the queue is empty.
 */
using UnityEngine;
using System.Collections.Generic;
 
public class CustomQueue<T> {
 
 private List<T> _queue;

 public CustomQueue(int defaultSize) {
  _queue = new List<T>(defaultSize);
 }

 public int Count {
  get {
   return _queue.Count;
  }
 }
 
 public T Dequeue() {
  T tmp = default(T);
  if (Count > 0) {
   tmp = _queue[0];
   // Shifts every remaining element down one slot.
   _queue.RemoveAt(0);
  }
  return tmp;
 }

 public void Enqueue(T obj) {
  _queue.Add(obj);
 }

 public void Clear() {
  _queue.Clear();
 }

}
