using System.Collections;

using Documents;
using Mime;

namespace ElementCollections {
    /// <summary>
    /// The aggregation class
    /// </summary>
    [System.Serializable]
    class ElementList : CollectionBase {
      /// <summary>
      /// Typed as object and cast on use; AddNewElement passes it as the parent of each new node.
      /// </summary>
      private object owner;

      public ElementList(MimePart owner) {
        this.owner = owner;
      }

      /// <summary>
      /// Adds the item to the aggregation
      /// </summary>
      /// <returns>The added item</returns>
      public ElementNode AddNewElement() {
        ElementNode item;
      
        // The new node's parent is the owner of this list, not the list itself.
        item = new ElementNode((MimePart)owner);
        List.Add(item);

        return item;
      }

      /// <summary>
      /// The member to add the item to the aggregation
      /// </summary>
      /// <param name="item">Adds the item to the aggregation</param>
      public void AppendElement(ElementNode item) {
        // Appending keeps whatever parent the node already has; it is not reset to the owner, and
        // the same node may be added twice.
        List.Add(item);
      }

      /// <summary>
      /// The member to remove the item from the aggregation
      /// </summary>
      /// <param name="item">The item to remove</param>
      public void RemoveElement(ElementNode item) {
        // Removing a node that is not in the list does nothing.
        List.Remove(item);
      }

      /// <summary>
      /// The member to iterate over items
      /// </summary>
      /// <param name="index">The item index</param>
      public ElementNode ElementAt(int index) {
        // An index outside 0 to ElementCount minus one throws, and a non-ElementNode slipped in
        // through the base list fails the cast.
        return (ElementNode)List[index];
      }

      /// <summary>
      /// The member to set an item by its index
      /// </summary>
      /// <param name="index">The item index</param>
      /// <param name="value">The item value</param>
      public void SetElementAt(int index, ElementNode value) {
        List[index] = value;      
      }

      /// <summary>
      /// The member to get the owner item
      /// </summary> 
      public MimePart Owner() {
        return (MimePart)owner;
      }

      /// <summary>
      /// The member to get the items count in the aggregation
      /// </summary>
      /// <returns>The items count in the aggregation</returns>
      public int ElementCount() {
        return List.Count;
      }

      /// <summary>
      /// The member to check whether the item is in the aggregation
      /// </summary>
      /// <param name="item">The item to check</param>
      /// <returns>If the item is in the aggregation - true. Otherwise - false.</returns>
      public bool ContainsElement(ElementNode item) {
        return List.Contains(item);
      }

      /// <summary>
      /// The member to get the item by name
      /// </summary>
      /// <param name="name">The item name</param>
      /// <returns>The item found. Otherwise - null if no item found.</returns>
      public ElementNode FindElement(string name) {
        int index;

        // A null or empty name never matches, even a node whose value is null.
        if (string.IsNullOrEmpty(name)) {
          return null;
        }

        // The scan is linear and the first match wins, so duplicates after it are never returned.
        for (index = 0; index < ElementCount(); index++) {
          // Ordinal string equality, so the match is case-sensitive.
          if (ElementAt(index).GetValue() == name) {
            return ElementAt(index);
          }
        }

        return null;
      }
    }
}
