/*
 * Integer values by string key, kept in a list: Set overwrites an existing key or appends a new
 * one, and Get returns 0 for a missing key, so an unset key and a zero value look the same.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace Dorratec{
public class Flag : MonoBehaviour {

  class Data{
    public string key;
    public int val;
  }
  List<Data> list = new List<Data>();

  public void Set( string key, int val ){
    Data d = list.Find( ( Data obj ) => {
      return obj.key == key;
    });

    if( d != null ){
      d.val = val;
    }else{
      Data data = new Data();
      data.key = key;
      data.val = val;

      list.Add( data );
    }
  }
  public int Get( string key ){
    Data d = list.Find( ( Data obj ) => {
      return obj.key == key;
    });
    if( d != null ){
      return d.val;
    }else{
      return 0;
    }
  }
}
}
