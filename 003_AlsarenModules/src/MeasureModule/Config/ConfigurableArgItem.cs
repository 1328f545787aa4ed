/*
 * Exposes one measure argument as a choice among allowed values read from a companion argument.
 */
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.ItemMetas;
using System;

namespace Alsaren.Modules.MeasureModule.Config
{
   public class ConfigurableArgItem:INamedObject<string>
   {
       private readonly MeasureParam _param;
       public string Name { get
       {
           return _param.Name;
       } }

       public string Value
       {
           get { return _param.Value; }
           set
           {
               // Values outside the list are ignored without error.
               if (Values.Contains(value))
               {
                   _param.Value = value;
               }
                
            }
       }

       public IReadableList<string> Values { get; private set; }

       public ConfigurableArgItem(MeasureParam param, MeasureParam metaParam)
       {
           _param = param;
           // Example: companion value "Low;;High" with current value "Mid" gives Values [Low,
           // High, Mid]. Empty entries are dropped, and the current value is appended so it stays
           // selectable.
           NotificationList<string> values =
               new NotificationList<string>(metaParam.Value.Split(new char[] {';'}, StringSplitOptions.RemoveEmptyEntries));
           if (!values.Contains(Value))
           {
               values.Add(Value);
           }
           Values = values;
       }
   }
}
