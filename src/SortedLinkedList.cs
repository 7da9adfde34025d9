using UnityEngine;

public class SortedLinkedList<T, C>
{
    private Node head;

    public void Add()
    {

    }

    //This object is used to hold values in the list
    public class Node
    {
        private T key;

        private C value;

        //Duplicate counter
        private int count;

        //Lower node
        private Node lower;

        //Higher node
        private Node higher;
    }
}
