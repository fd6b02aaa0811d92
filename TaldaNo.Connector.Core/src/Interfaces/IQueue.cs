/*
 * Queue contract with count, emptiness, peek and trimming; its type parameter is named Type, which
 * hides System.Type inside the interface.
 */
namespace TaldaNo.Connector.Core.Interfaces
{
    public interface IQueue<Type>
    {
        #region Properties

        int Count { get; }

        bool IsEmpty { get; }

        #endregion Properties

        #region Methods

        void Clear();

        Type Dequeue();

        void Enqueue(Type thing);

        Type Peek();

        void TrimExcess();

        #endregion Methods
    }
}
