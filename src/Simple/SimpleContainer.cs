namespace Simple {

        using System.Collections;

        /**
         * SimpleContainer class
         * 
         * This class contains a list of SimpleObjects to be used for command arguments
         */
        public class SimpleContainer : IEnumerable
        {

                /// <summary>
                /// Builds the argument chain from the raw argument string. size counts nodes up to
                /// the first untyped one, so a first node with no type gives size 0.
                /// </summary>
                public SimpleContainer(string args)
                {
                        mFirst = new SimpleObject (args);
                        mSize = 0;
                        for (SimpleObject obj = mFirst; obj != null && !obj.hasNoType (); obj = obj.next) {
                                mSize++;
                        }
                }

                public int size {
                        get {
                                return mSize;
                        }
                }

                public SimpleObject getAtIndex(int index)
                {
                        // Indexes are checked against size, not the full chain length.
                        if (index < 0 || index >= mSize)
                                throw new System.ArgumentOutOfRangeException ("Index out of range.");

                        int count = 0;
                        // Walks the chain from the start, so each call is linear in the index.
                        foreach (var s in this) {
                                if (count++ == index)
                                        return s as SimpleObject;
                        }
                        return null;
                }

                // iterator support
                public IEnumerator GetEnumerator()
                {
                        // Enumeration runs to the end of the chain and does not stop at size, so
                        // it can yield untyped nodes. The cursor is local, so walks do not disturb
                        // each other.
                        for (SimpleObject obj = mFirst; obj != null; obj = obj.next) {
                                yield return obj;
                        }
                }

                private SimpleObject mFirst;
                private int mSize;
        }
}
