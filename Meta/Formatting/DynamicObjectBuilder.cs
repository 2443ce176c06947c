/*
 * Builds a runtime object that shows each entry of an IPropertyContainer as a real typed property,
 * so reflection and attribute-driven code can read it. Build defines a new type with two private
 * fields, one holding the container and one holding the change callback. It adds one property per
 * key, copies any attributes named in the key's AttributeSet, and emits a constructor that fills
 * both fields. Each getter reads container[key] through the interface indexer. Each setter writes
 * container[key] and then calls the callback with the key and the new value.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;


namespace Meta.Formatting
{
    public static class DynamicObjectBuilder
    {
        /// <summary>
        /// Callback run by each generated setter after it has written the value into the container.
        /// </summary>
        public delegate void PropertyChanged(string name, object value);

        public static object Build(IPropertyContainer container)
        {
            // Passes an empty callback, so a generated setter always has a delegate to call.
            return Build(container, delegate(string name, object value) { });
        }


        public static object Build(IPropertyContainer container, PropertyChanged changed)
        { 
                // Every call defines a new dynamic assembly, module and type; the assembly is
                // collectible, so it is unloaded once nothing holds the object built.
                AssemblyBuilder assemblyBuilder = AppDomain.CurrentDomain.DefineDynamicAssembly
                    (new AssemblyName("DynamicAssembly"), AssemblyBuilderAccess.RunAndCollect);
                ModuleBuilder moduleBuilder = assemblyBuilder.DefineDynamicModule("DynamicModule");


                // The type name is taken from the container's runtime type; for example a
                // container class named Order gives DynamicObjectOrder.
                TypeBuilder typeBuilder = moduleBuilder.DefineType("DynamicObject"+container.GetType().Name,
                    TypeAttributes.NotPublic, typeof(object), null);


                // The field types are the exact runtime types of the container and the delegate,
                // so the emitted constructor accepts only those two types.
                FieldBuilder elementBuilder = typeBuilder.DefineField("Element",
                    container.GetType(), FieldAttributes.Private);

                FieldBuilder delegateBuilder = typeBuilder.DefineField("PropertyAdded",
                   changed.GetType(), FieldAttributes.Private);



                foreach (string key in container.PropertyNames)
                {
                    // An AttributeSet maps each attribute type to the arguments for its
                    // constructor; a null set means the property gets no attributes.
                    AttributeSet attributeSet = container.AttributeSet(key);
                    IList<CustomAttributeBuilder> attBuilders = new List<CustomAttributeBuilder>();
                    if (attributeSet != null)
                    {
                        foreach (Type att in attributeSet.Keys)
                        {
                            // The constructor is chosen by the runtime types of the stored
                            // arguments; for example a single string argument selects a
                            // constructor that takes string. A null argument makes TypeOf throw.
                            ConstructorInfo ctorInfo = att.GetConstructor(TypeOf(attributeSet[att]));
                            CustomAttributeBuilder attributeBuilder = new CustomAttributeBuilder(ctorInfo, attributeSet[att]);
                            attBuilders.Add(attributeBuilder);
                        }
                    }

                    BuildProperty(container, typeBuilder, changed,
                        delegateBuilder, elementBuilder, attBuilders, key, container[key]);


                }

                {
                    // The constructor parameter order, container and then delegate, must match the
                    // argument array passed to Activator.CreateInstance below.
                    Type[] args = { container.GetType(), changed.GetType() };
                    {
                        ConstructorBuilder constructor = typeBuilder.DefineConstructor(MethodAttributes.Public,
                            CallingConventions.Standard, args);
                        {
                            ILGenerator ilg = constructor.GetILGenerator();

                            {
                                ConstructorInfo baseConstructor = Type.GetType("System.Object").GetConstructor(new Type[0]);
                                        
                                // Calls the base object constructor, then stores argument 1 in the
                                // Element field and argument 2 in the PropertyAdded field.
                                ilg.Emit(OpCodes.Ldarg_0);
                                ilg.Emit(OpCodes.Call, baseConstructor);
                                ilg.Emit(OpCodes.Ldarg_0);
                                ilg.Emit(OpCodes.Ldarg_1);
                                ilg.Emit(OpCodes.Stfld, elementBuilder);
                                ilg.Emit(OpCodes.Ldarg_0);
                                ilg.Emit(OpCodes.Ldarg_2);
                                ilg.Emit(OpCodes.Stfld, delegateBuilder);
                                ilg.Emit(OpCodes.Ret);


                                Type type = typeBuilder.CreateType();
                                // The type can only be created after every property and the
                                // constructor have been defined on the builder.
                                return Activator.CreateInstance(type, new object[] { container, changed });
                            }

                        }
                    }
                }

        }

        /// <summary>
        /// Returns the runtime type of each element in order; a null element throws.
        /// </summary>
        static Type[] TypeOf(object[] objs)
        {
            List<Type> list = new List<Type>();
            foreach (object obj in objs)
            {
                list.Add(obj.GetType());
            }
            return list.ToArray();
        }



        static void BuildProperty(
            IPropertyContainer propObj,
            TypeBuilder typeBuilder,
            PropertyChanged changed,
            FieldBuilder delegateBuilder,
            FieldBuilder elementBuilder,
            IList<CustomAttributeBuilder> attBuilders,
            string key, object val)
        {

            // The property type is the runtime type of the value the container holds now; for
            // example a value of 5 gives an Int32 property. A null value throws here.
            PropertyBuilder propertyBuilder = typeBuilder.DefineProperty(key,
                PropertyAttributes.None, val.GetType(), null);

            foreach (CustomAttributeBuilder builder in attBuilders)
            {
                propertyBuilder.SetCustomAttribute(builder);
            }



            {//get
                MethodBuilder methodBuilder = typeBuilder.DefineMethod("get_"+key,
                    MethodAttributes.Public, val.GetType(), new Type[0]);
                ILGenerator ilg = methodBuilder.GetILGenerator();
                {

                    // The getter and setter call the container's string indexer through the
                    // interface, so the object always reads and writes the container's current
                    // value and keeps no copy.
                    PropertyInfo info = typeof(IPropertyContainer).GetProperty("Item", new Type[] { typeof(string) });
                    ilg.Emit(OpCodes.Ldarg_0);
                    ilg.Emit(OpCodes.Ldfld, elementBuilder);
                    ilg.Emit(OpCodes.Ldstr, key);
                    ilg.EmitCall(OpCodes.Callvirt, info.GetGetMethod(), null);
                    ilg.Emit(OpCodes.Ret);
                    propertyBuilder.SetGetMethod(methodBuilder);
                }
            }


            {//set
                MethodBuilder methodBuilder = typeBuilder.DefineMethod("set_"+key,
                    MethodAttributes.Public, null, new Type[] { val.GetType() });
                ILGenerator ilg = methodBuilder.GetILGenerator();
                {
                    PropertyInfo info = typeof(IPropertyContainer).GetProperty("Item", new Type[] { typeof(string) });

                    Label label = ilg.DefineLabel();

                    ilg.Emit(OpCodes.Ldarg_0);
                    ilg.Emit(OpCodes.Ldfld, elementBuilder);
                    ilg.Emit(OpCodes.Ldstr, key); 
                    ilg.Emit(OpCodes.Ldarg_1);


                    // The indexer setter runs first, and the callback runs only after it. If the
                    // container throws, no change is reported.
                    ilg.EmitCall(OpCodes.Callvirt, info.GetSetMethod(), null);

                        ilg.Emit(OpCodes.Ldarg_0);
                        ilg.Emit(OpCodes.Ldfld, delegateBuilder);
                        ilg.Emit(OpCodes.Ldstr, key);
                        ilg.Emit(OpCodes.Ldarg_1);
                        ilg.Emit(OpCodes.Call, changed.GetType().GetMethod("Invoke"));
                    ilg.MarkLabel(label);
                    ilg.Emit(OpCodes.Ret);


                    propertyBuilder.SetSetMethod(methodBuilder);
                }
            }


        }



      


    }
}
