/*
 * Builds the whole schema of a typed DataSet in one pass. InitClass first sets the set's XML
 * identity and serialization options, then creates each typed table and adds it to Tables. Next it
 * attaches foreign key constraints, most of which cascade deletes and key changes from parent rows
 * to child rows. Last it adds 48 named DataRelations with createConstraints false. The first 24
 * relations repeat the constraints by name and columns. The other 24 have no constraint in this
 * method and serve only to move between related rows. Every table must be in the set before any
 * constraint or relation uses its columns.
 */
#pragma warning disable 1591

namespace Campus.BaseEngine.MetaData.Data {
    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    public partial class NorlavexMetaData : global::System.Data.DataSet {
        /// <summary>
        /// Every step adds to a collection of the set, and those collections reject duplicate names
        /// with an exception. A second call on the same instance would therefore fail at its first
        /// Tables.Add. Each member assigned here is read back further down to reach table columns
        /// or is passed to Relations.Add, so it must be assigned before its first use below.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
        private void InitClass() {
            // When the set is written as XML, DataSetName becomes the root element name. Namespace
            // is the XML namespace written with the data and schema, and the empty Prefix means
            // elements are written without a namespace prefix.
            this.DataSetName = "NorlavexMetaData";
            this.Prefix = "";
            this.Namespace = "http://tempuri.org/NorlavexMetaData.xsd";
            // With enforcement on, every later row insert, delete or key change is checked against
            // the foreign key rules below. If it is switched off, child rows may point at missing
            // parents. Switching it back on validates the whole set and throws on the first
            // violation found.
            this.EnforceConstraints = true;
            // IncludeSchema makes serialization of the set carry the full schema with the data.
            // The receiving side then rebuilds tables, constraints and relations from the stream
            // rather than from its own typed class.
            this.SchemaSerializationMode = global::System.Data.SchemaSerializationMode.IncludeSchema;
            // Each table is created and added to Tables at once, and every table is in place
            // before the first constraint or relation. A DataRelation can only join tables that
            // belong to the set it is added to, and table names must be unique within the set.
            this.tablemd_AppControl = new TAppControlDataTable();
            base.Tables.Add(this.tablemd_AppControl);
            this.tablemd_KeyProperty = new TKeyPropertyDataTable();
            base.Tables.Add(this.tablemd_KeyProperty);
            this.tablemd_AppControlType = new TAppControlTypeDataTable();
            base.Tables.Add(this.tablemd_AppControlType);
            this.tablemd_Attribute = new TAttributeDataTable();
            base.Tables.Add(this.tablemd_Attribute);
            this.tablemd_Database = new TDatabaseDataTable();
            base.Tables.Add(this.tablemd_Database);
            this.tablemd_Entity = new TEntityDataTable();
            base.Tables.Add(this.tablemd_Entity);
            this.tablemd_KeyAttribute = new TKeyAttributeDataTable();
            base.Tables.Add(this.tablemd_KeyAttribute);
            this.tablemd_AppColumnType = new TAppColumnTypeDataTable();
            base.Tables.Add(this.tablemd_AppColumnType);
            this.tablemd_AppColumnTypeCondition = new TAppColumnTypeConditionDataTable();
            base.Tables.Add(this.tablemd_AppColumnTypeCondition);
            // The key property type table gets no foreign key constraint in this method; its only
            // link is a navigation relation near the end. Nothing here checks that a KeyProperty
            // row's KeyPropertyTypeID matches an existing type row.
            this.tablemd_KeyPropertyType = new md_KeyPropertyTypeDataTable();
            base.Tables.Add(this.tablemd_KeyPropertyType);
            // The attribute view table is the child in four constraints below: linked entity view,
            // attribute, owning entity view and control. Three of these cascade deletes. Its link
            // to the attribute view group table is a relation only.
            this.AttributeViewTable = new TAttributeViews();
            base.Tables.Add(this.AttributeViewTable);
            this.EntityViewTable = new TEntityViews();
            base.Tables.Add(this.EntityViewTable);
            this.AttributeViewGroupTable = new TAttributeViewGroups();
            base.Tables.Add(this.AttributeViewGroupTable);
            this.tableui_ForeignKey = new TForeignKeys();
            base.Tables.Add(this.tableui_ForeignKey);
            // The command table has two kinds of links. Constraints tie it to command types and
            // entities with cascade, and to command entity results with no cascade. Its links to
            // reports, command attributes and command buttons exist only as relations.
            this.table_Command = new TCommandDataTable();
            base.Tables.Add(this.table_Command);
            this.table_CommandType = new TCommandTypeDataTable();
            base.Tables.Add(this.table_CommandType);
            this.table_CommandAttribute = new TCommandAttributeDataTable();
            base.Tables.Add(this.table_CommandAttribute);
            this.table_Report = new TReportDataTable();
            base.Tables.Add(this.table_Report);
            this.table_CommandButton = new TCommandButtonDataTable();
            base.Tables.Add(this.table_CommandButton);
            this.tablemd_CommandEntityResult = new TCommandEntityResultDataTable();
            base.Tables.Add(this.tablemd_CommandEntityResult);
            // The entity view tree table refers to itself, so the same table is both parent and
            // child in its constraint and relation below.
            this.tableui_EntityViewTree = new ui_EntityViewTreeDataTable();
            base.Tables.Add(this.tableui_EntityViewTree);
            // None of the tables from here to the end of this list has a constraint in this
            // method: application and application area, command button area, application database
            // and entity, user, group, access and language. They take part only in the navigation
            // relations at the end, so their ID columns are not checked against any parent.
            this.tableui_ApplicationArea = new ui_ApplicationAreaDataTable();
            base.Tables.Add(this.tableui_ApplicationArea);
            this.tablemd_Application = new md_ApplicationDataTable();
            base.Tables.Add(this.tablemd_Application);
            this.tableui_CommandButtonArea = new ui_CommandButtonAreaDataTable();
            base.Tables.Add(this.tableui_CommandButtonArea);
            this.tablemd_ApplicationDataBase = new md_ApplicationDataBaseDataTable();
            base.Tables.Add(this.tablemd_ApplicationDataBase);
            this.tablemd_ApplicationEntity = new md_ApplicationEntityDataTable();
            base.Tables.Add(this.tablemd_ApplicationEntity);
            this.tableac_UserInGroup = new ac_UserInGroupDataTable();
            base.Tables.Add(this.tableac_UserInGroup);
            this.tableac_CommandButtonGroupAccess = new ac_CommandButtonGroupAccessDataTable();
            base.Tables.Add(this.tableac_CommandButtonGroupAccess);
            this.tableac_User = new ac_UserDataTable();
            base.Tables.Add(this.tableac_User);
            this.tableac_Group = new ac_GroupDataTable();
            base.Tables.Add(this.tableac_Group);
            this.tableac_CommandButtonUserAccess = new ac_CommandButtonUserAccessDataTable();
            base.Tables.Add(this.tableac_CommandButtonUserAccess);
            this.tablelang_CommandButton = new lang_CommandButtonDataTable();
            base.Tables.Add(this.tablelang_CommandButton);
            // One local is reused for every constraint. Each time, a new ForeignKeyConstraint is
            // built, added to the child table's Constraints, and then given its rules through the
            // same reference. Setting the rules after the Add still takes effect because the
            // collection holds that same object. Until then the constraint carries the class
            // defaults: Cascade for DeleteRule and UpdateRule, and None for AcceptRejectRule.
            System.Data.ForeignKeyConstraint fkc;
            // The constructor takes parent columns first and child columns second, and here both
            // belong to the KeyProperty table. A row's RelationColumn must hold the KeyPropertyID
            // of some row in the same table, or be null, because a null child value is not
            // checked.
            fkc = new System.Data.ForeignKeyConstraint("FK_md_KeyProperty__md_KeyProperty", new System.Data.DataColumn[] {
                        this.tablemd_KeyProperty.KeyPropertyIDColumn}, new System.Data.DataColumn[] {
                        this.tablemd_KeyProperty.RelationColumn});
            this.tablemd_KeyProperty.Constraints.Add(fkc);
            // AcceptRejectRule None stops AcceptChanges and RejectChanges on a parent row from
            // being repeated on its child rows. Every constraint in this method uses this setting.
            fkc.AcceptRejectRule = System.Data.AcceptRejectRule.None;
            // With enforcement on, DeleteRule None means that deleting a KeyProperty row still
            // named in another row's RelationColumn throws rather than removing the referrer.
            // UpdateRule Cascade still rewrites the referrers when the key changes. For example,
            // changing KeyPropertyID 5 to 7 turns every RelationColumn value 5 into 7.
            fkc.DeleteRule = System.Data.Rule.None;
            fkc.UpdateRule = System.Data.Rule.Cascade;
            // Entity is the parent here for key properties. Below it is also the parent for
            // attributes, entity views, commands and command entity results, each with cascading
            // delete and update. Removing one entity row removes all of those child rows, and each
            // removal cascades further through that child's own constraints.
            fkc = new System.Data.ForeignKeyConstraint("FK_md_Entity__md_KeyProperty", new System.Data.DataColumn[] {
                        this.tablemd_Entity.EntityIDColumn}, new System.Data.DataColumn[] {
                        this.tablemd_KeyProperty.EntityIDColumn});
            this.tablemd_KeyProperty.Constraints.Add(fkc);
            fkc.AcceptRejectRule = System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = System.Data.Rule.Cascade;
            fkc.UpdateRule = System.Data.Rule.Cascade;
            fkc = new System.Data.ForeignKeyConstraint("FK_md_Entity__md_Attribute", new System.Data.DataColumn[] {
                        this.tablemd_Entity.EntityIDColumn}, new System.Data.DataColumn[] {
                        this.tablemd_Attribute.EntityIDColumn});
            this.tablemd_Attribute.Constraints.Add(fkc);
            fkc.AcceptRejectRule = System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = System.Data.Rule.Cascade;
            fkc.UpdateRule = System.Data.Rule.Cascade;
            // The app column type is the parent of both attributes and column type conditions,
            // with cascade. Deleting a column type deletes every attribute of that type, and
            // everything that cascades from those attributes.
            fkc = new System.Data.ForeignKeyConstraint("FK_md_AppColumnType__md_Attribute", new System.Data.DataColumn[] {
                        this.tablemd_AppColumnType.AppColumnTypeIDColumn}, new System.Data.DataColumn[] {
                        this.tablemd_Attribute.AppColumnTypeIDColumn});
            this.tablemd_Attribute.Constraints.Add(fkc);
            fkc.AcceptRejectRule = System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = System.Data.Rule.Cascade;
            fkc.UpdateRule = System.Data.Rule.Cascade;
            // The app control is the parent of attributes here and of attribute views further
            // down, both with cascade. Deleting a control row removes both kinds of rows that
            // reference it, even when those attribute views belong to other entities' views.
            fkc = new System.Data.ForeignKeyConstraint("FK_md_AppControl__md_Attribute", new System.Data.DataColumn[] {
                        this.tablemd_AppControl.AppControlIDColumn}, new System.Data.DataColumn[] {
                        this.tablemd_Attribute.AppControlIDColumn});
            this.tablemd_Attribute.Constraints.Add(fkc);
            fkc.AcceptRejectRule = System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = System.Data.Rule.Cascade;
            fkc.UpdateRule = System.Data.Rule.Cascade;
            // Database is the top of the cascade chain. Deleting a database row deletes its
            // entities. That deletes their key properties, attributes, entity views and commands.
            // Those in turn delete the key attributes, attribute views, command attributes,
            // foreign key rows and command buttons that reference them through a constraint.
            fkc = new System.Data.ForeignKeyConstraint("FK_md_Database__md_Entity", new System.Data.DataColumn[] {
                        this.tablemd_Database.DatabaseIDColumn}, new System.Data.DataColumn[] {
                        this.tablemd_Entity.DatabaseIDColumn});
            this.tablemd_Entity.Constraints.Add(fkc);
            fkc.AcceptRejectRule = System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = System.Data.Rule.Cascade;
            fkc.UpdateRule = System.Data.Rule.Cascade;
            // A key attribute row has two cascading parents, attribute and key property. It is
            // removed when either parent is removed, and a key change in either parent is copied
            // into it.
            fkc = new System.Data.ForeignKeyConstraint("FK_md_Attribute__md_KeyAttribute", new System.Data.DataColumn[] {
                        this.tablemd_Attribute.AttributeIDColumn}, new System.Data.DataColumn[] {
                        this.tablemd_KeyAttribute.AttributeIDColumn});
            this.tablemd_KeyAttribute.Constraints.Add(fkc);
            fkc.AcceptRejectRule = System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = System.Data.Rule.Cascade;
            fkc.UpdateRule = System.Data.Rule.Cascade;
            fkc = new System.Data.ForeignKeyConstraint("FK_md_KeyProperty__md_KeyAttribute", new System.Data.DataColumn[] {
                        this.tablemd_KeyProperty.KeyPropertyIDColumn}, new System.Data.DataColumn[] {
                        this.tablemd_KeyAttribute.KeyPropertyIDColumn});
            this.tablemd_KeyAttribute.Constraints.Add(fkc);
            fkc.AcceptRejectRule = System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = System.Data.Rule.Cascade;
            fkc.UpdateRule = System.Data.Rule.Cascade;
            fkc = new System.Data.ForeignKeyConstraint("FK_md_AppColumnType__md_AppColumnTypeCondition", new System.Data.DataColumn[] {
                        this.tablemd_AppColumnType.AppColumnTypeIDColumn}, new System.Data.DataColumn[] {
                        this.tablemd_AppColumnTypeCondition.AppColumnTypeIDColumn});
            this.tablemd_AppColumnTypeCondition.Constraints.Add(fkc);
            fkc.AcceptRejectRule = System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = System.Data.Rule.Cascade;
            fkc.UpdateRule = System.Data.Rule.Cascade;
            // This link uses LinkedEntityViewID, not EntityViewID, and both its rules are None.
            // While enforcement is on, an entity view that other attribute views link to can be
            // neither deleted nor given a new EntityViewID. The cascading link on EntityViewID is
            // a separate constraint further down.
            fkc = new System.Data.ForeignKeyConstraint("ui_EntityView_ui_AttributeView", new System.Data.DataColumn[] {
                        this.EntityViewTable.EntityViewIDColumn}, new System.Data.DataColumn[] {
                        this.AttributeViewTable.LinkedEntityViewIDColumn});
            this.AttributeViewTable.Constraints.Add(fkc);
            fkc.AcceptRejectRule = System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = System.Data.Rule.None;
            fkc.UpdateRule = System.Data.Rule.None;
            fkc = new System.Data.ForeignKeyConstraint("FK_ui_AttributeView_md_Attribute", new System.Data.DataColumn[] {
                        this.tablemd_Attribute.AttributeIDColumn}, new System.Data.DataColumn[] {
                        this.AttributeViewTable.AttributeIDColumn});
            this.AttributeViewTable.Constraints.Add(fkc);
            fkc.AcceptRejectRule = System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = System.Data.Rule.Cascade;
            fkc.UpdateRule = System.Data.Rule.Cascade;
            fkc = new System.Data.ForeignKeyConstraint("FK_UI_ATTRI_FK_UI_ENT_UI_ENTIT", new System.Data.DataColumn[] {
                        this.EntityViewTable.EntityViewIDColumn}, new System.Data.DataColumn[] {
                        this.AttributeViewTable.EntityViewIDColumn});
            this.AttributeViewTable.Constraints.Add(fkc);
            fkc.AcceptRejectRule = System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = System.Data.Rule.Cascade;
            fkc.UpdateRule = System.Data.Rule.Cascade;
            fkc = new System.Data.ForeignKeyConstraint("md_AppControl_ui_AttributeView", new System.Data.DataColumn[] {
                        this.tablemd_AppControl.AppControlIDColumn}, new System.Data.DataColumn[] {
                        this.AttributeViewTable.AppControlIDColumn});
            this.AttributeViewTable.Constraints.Add(fkc);
            fkc.AcceptRejectRule = System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = System.Data.Rule.Cascade;
            fkc.UpdateRule = System.Data.Rule.Cascade;
            // Entity views hang off entities with cascade. An entity delete therefore reaches
            // every table below entity views: attribute views, attribute view links, foreign key
            // rows and command buttons.
            fkc = new System.Data.ForeignKeyConstraint("md_Entity_ui_EntityView", new System.Data.DataColumn[] {
                        this.tablemd_Entity.EntityIDColumn}, new System.Data.DataColumn[] {
                        this.EntityViewTable.EntityIDColumn});
            this.EntityViewTable.Constraints.Add(fkc);
            fkc.AcceptRejectRule = System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = System.Data.Rule.Cascade;
            fkc.UpdateRule = System.Data.Rule.Cascade;
            fkc = new System.Data.ForeignKeyConstraint("FK_UI_FOREI_FK1_FOREI_MD_KEYPR", new System.Data.DataColumn[] {
                        this.tablemd_KeyProperty.KeyPropertyIDColumn}, new System.Data.DataColumn[] {
                        this.tableui_ForeignKey.KeyPropertyIDColumn});
            this.tableui_ForeignKey.Constraints.Add(fkc);
            fkc.AcceptRejectRule = System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = System.Data.Rule.Cascade;
            fkc.UpdateRule = System.Data.Rule.Cascade;
            // Two constraints point from the foreign key table to the entity view table, on
            // different child columns. A foreign key row is removed when either its entity view or
            // its child entity view is deleted, and a key change in either view is copied into the
            // matching column.
            fkc = new System.Data.ForeignKeyConstraint("FK_ui_EntityView_ui_ForeignKey1", new System.Data.DataColumn[] {
                        this.EntityViewTable.EntityViewIDColumn}, new System.Data.DataColumn[] {
                        this.tableui_ForeignKey.ChildEntityViewIDColumn});
            this.tableui_ForeignKey.Constraints.Add(fkc);
            fkc.AcceptRejectRule = System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = System.Data.Rule.Cascade;
            fkc.UpdateRule = System.Data.Rule.Cascade;
            fkc = new System.Data.ForeignKeyConstraint("FK_ui_EntityView_ui_ForeignKey", new System.Data.DataColumn[] {
                        this.EntityViewTable.EntityViewIDColumn}, new System.Data.DataColumn[] {
                        this.tableui_ForeignKey.EntityViewIDColumn});
            this.tableui_ForeignKey.Constraints.Add(fkc);
            fkc.AcceptRejectRule = System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = System.Data.Rule.Cascade;
            fkc.UpdateRule = System.Data.Rule.Cascade;
            // Deleting a command type cascades to every command of that type. From there it
            // reaches only the command constraints that cascade; command entity results block the
            // delete, as set below.
            fkc = new System.Data.ForeignKeyConstraint("FK1_Command", new System.Data.DataColumn[] {
                        this.table_CommandType.CommandTypeIDColumn}, new System.Data.DataColumn[] {
                        this.table_Command.CommandTypeIDColumn});
            this.table_Command.Constraints.Add(fkc);
            fkc.AcceptRejectRule = System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = System.Data.Rule.Cascade;
            fkc.UpdateRule = System.Data.Rule.Cascade;
            fkc = new System.Data.ForeignKeyConstraint("FK3_Command", new System.Data.DataColumn[] {
                        this.tablemd_Entity.EntityIDColumn}, new System.Data.DataColumn[] {
                        this.table_Command.EntityIDColumn});
            this.table_Command.Constraints.Add(fkc);
            fkc.AcceptRejectRule = System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = System.Data.Rule.Cascade;
            fkc.UpdateRule = System.Data.Rule.Cascade;
            fkc = new System.Data.ForeignKeyConstraint("FK1_CommandAttribute", new System.Data.DataColumn[] {
                        this.tablemd_Attribute.AttributeIDColumn}, new System.Data.DataColumn[] {
                        this.table_CommandAttribute.AttributeIDColumn});
            this.table_CommandAttribute.Constraints.Add(fkc);
            fkc.AcceptRejectRule = System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = System.Data.Rule.Cascade;
            fkc.UpdateRule = System.Data.Rule.Cascade;
            // Command buttons cascade from the entity view they sit on. Their link to the command
            // they run is a relation only, so deleting a command leaves its buttons in place.
            fkc = new System.Data.ForeignKeyConstraint("FK1_CommandButton", new System.Data.DataColumn[] {
                        this.EntityViewTable.EntityViewIDColumn}, new System.Data.DataColumn[] {
                        this.table_CommandButton.EntityViewIDColumn});
            this.table_CommandButton.Constraints.Add(fkc);
            fkc.AcceptRejectRule = System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = System.Data.Rule.Cascade;
            fkc.UpdateRule = System.Data.Rule.Cascade;
            fkc = new System.Data.ForeignKeyConstraint("FK1_CommandEntityResult", new System.Data.DataColumn[] {
                        this.tablemd_Entity.EntityIDColumn}, new System.Data.DataColumn[] {
                        this.tablemd_CommandEntityResult.EntityIDColumn});
            this.tablemd_CommandEntityResult.Constraints.Add(fkc);
            fkc.AcceptRejectRule = System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = System.Data.Rule.Cascade;
            fkc.UpdateRule = System.Data.Rule.Cascade;
            // The link from result rows to their command has DeleteRule and UpdateRule None. While
            // enforcement is on, a command that still has result rows cannot be deleted or given a
            // new CommandID. The entity link just above does cascade, so deleting the entity still
            // removes result rows with that EntityID.
            fkc = new System.Data.ForeignKeyConstraint("FK2_CommandEntityResult", new System.Data.DataColumn[] {
                        this.table_Command.CommandIDColumn}, new System.Data.DataColumn[] {
                        this.tablemd_CommandEntityResult.CommandIDColumn});
            this.tablemd_CommandEntityResult.Constraints.Add(fkc);
            fkc.AcceptRejectRule = System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = System.Data.Rule.None;
            fkc.UpdateRule = System.Data.Rule.None;
            // The tree references itself through ParentIDColumn with cascade, so deleting a node
            // deletes its children and, through them, the whole subtree. A root node needs a null
            // ParentID, since any non-null value must match an existing EntityViewTreeID.
            fkc = new System.Data.ForeignKeyConstraint("FK_ui_EntityViewTree_ui_EntityViewTree", new System.Data.DataColumn[] {
                        this.tableui_EntityViewTree.EntityViewTreeIDColumn}, new System.Data.DataColumn[] {
                        this.tableui_EntityViewTree.ParentIDColumn});
            this.tableui_EntityViewTree.Constraints.Add(fkc);
            fkc.AcceptRejectRule = System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = System.Data.Rule.Cascade;
            fkc.UpdateRule = System.Data.Rule.Cascade;
            // Relations are built with createConstraints false, so they add no constraints of
            // their own. This first group repeats the names and column pairs of the constraints
            // above, which supply the row rules. Each relation lets code step from a parent row to
            // its child rows and back. Relations.Add throws if a relation with the same name is
            // already in the set.
            this.relationFK_md_KeyProperty__md_KeyProperty = new System.Data.DataRelation("FK_md_KeyProperty__md_KeyProperty", new System.Data.DataColumn[] {
                        this.tablemd_KeyProperty.KeyPropertyIDColumn}, new System.Data.DataColumn[] {
                        this.tablemd_KeyProperty.RelationColumn}, false);
            this.Relations.Add(this.relationFK_md_KeyProperty__md_KeyProperty);
            this.relationFK_md_Entity__md_KeyProperty = new System.Data.DataRelation("FK_md_Entity__md_KeyProperty", new System.Data.DataColumn[] {
                        this.tablemd_Entity.EntityIDColumn}, new System.Data.DataColumn[] {
                        this.tablemd_KeyProperty.EntityIDColumn}, false);
            this.Relations.Add(this.relationFK_md_Entity__md_KeyProperty);
            this.relationFK_md_Entity__md_Attribute = new System.Data.DataRelation("FK_md_Entity__md_Attribute", new System.Data.DataColumn[] {
                        this.tablemd_Entity.EntityIDColumn}, new System.Data.DataColumn[] {
                        this.tablemd_Attribute.EntityIDColumn}, false);
            this.Relations.Add(this.relationFK_md_Entity__md_Attribute);
            this.relationFK_md_AppColumnType__md_Attribute = new System.Data.DataRelation("FK_md_AppColumnType__md_Attribute", new System.Data.DataColumn[] {
                        this.tablemd_AppColumnType.AppColumnTypeIDColumn}, new System.Data.DataColumn[] {
                        this.tablemd_Attribute.AppColumnTypeIDColumn}, false);
            this.Relations.Add(this.relationFK_md_AppColumnType__md_Attribute);
            this.relationFK_md_AppControl__md_Attribute = new System.Data.DataRelation("FK_md_AppControl__md_Attribute", new System.Data.DataColumn[] {
                        this.tablemd_AppControl.AppControlIDColumn}, new System.Data.DataColumn[] {
                        this.tablemd_Attribute.AppControlIDColumn}, false);
            this.Relations.Add(this.relationFK_md_AppControl__md_Attribute);
            this.relationFK_md_Database__md_Entity = new System.Data.DataRelation("FK_md_Database__md_Entity", new System.Data.DataColumn[] {
                        this.tablemd_Database.DatabaseIDColumn}, new System.Data.DataColumn[] {
                        this.tablemd_Entity.DatabaseIDColumn}, false);
            this.Relations.Add(this.relationFK_md_Database__md_Entity);
            this.relationFK_md_Attribute__md_KeyAttribute = new System.Data.DataRelation("FK_md_Attribute__md_KeyAttribute", new System.Data.DataColumn[] {
                        this.tablemd_Attribute.AttributeIDColumn}, new System.Data.DataColumn[] {
                        this.tablemd_KeyAttribute.AttributeIDColumn}, false);
            this.Relations.Add(this.relationFK_md_Attribute__md_KeyAttribute);
            this.relationFK_md_KeyProperty__md_KeyAttribute = new System.Data.DataRelation("FK_md_KeyProperty__md_KeyAttribute", new System.Data.DataColumn[] {
                        this.tablemd_KeyProperty.KeyPropertyIDColumn}, new System.Data.DataColumn[] {
                        this.tablemd_KeyAttribute.KeyPropertyIDColumn}, false);
            this.Relations.Add(this.relationFK_md_KeyProperty__md_KeyAttribute);
            this.relationFK_md_AppColumnType__md_AppColumnTypeCondition = new System.Data.DataRelation("FK_md_AppColumnType__md_AppColumnTypeCondition", new System.Data.DataColumn[] {
                        this.tablemd_AppColumnType.AppColumnTypeIDColumn}, new System.Data.DataColumn[] {
                        this.tablemd_AppColumnTypeCondition.AppColumnTypeIDColumn}, false);
            this.Relations.Add(this.relationFK_md_AppColumnType__md_AppColumnTypeCondition);
            // Two relations join entity views to attribute views, this one on LinkedEntityViewID
            // and a later one on EntityViewID. Navigation must pick the relation by name to get
            // linked rather than owned attribute views.
            this.relationui_EntityView_ui_AttributeView = new System.Data.DataRelation("ui_EntityView_ui_AttributeView", new System.Data.DataColumn[] {
                        this.EntityViewTable.EntityViewIDColumn}, new System.Data.DataColumn[] {
                        this.AttributeViewTable.LinkedEntityViewIDColumn}, false);
            this.Relations.Add(this.relationui_EntityView_ui_AttributeView);
            this.relationFK_ui_AttributeView_md_Attribute = new System.Data.DataRelation("FK_ui_AttributeView_md_Attribute", new System.Data.DataColumn[] {
                        this.tablemd_Attribute.AttributeIDColumn}, new System.Data.DataColumn[] {
                        this.AttributeViewTable.AttributeIDColumn}, false);
            this.Relations.Add(this.relationFK_ui_AttributeView_md_Attribute);
            this.relationFK_UI_ATTRI_FK_UI_ENT_UI_ENTIT = new System.Data.DataRelation("FK_UI_ATTRI_FK_UI_ENT_UI_ENTIT", new System.Data.DataColumn[] {
                        this.EntityViewTable.EntityViewIDColumn}, new System.Data.DataColumn[] {
                        this.AttributeViewTable.EntityViewIDColumn}, false);
            this.Relations.Add(this.relationFK_UI_ATTRI_FK_UI_ENT_UI_ENTIT);
            this.relationmd_AppControl_ui_AttributeView = new System.Data.DataRelation("md_AppControl_ui_AttributeView", new System.Data.DataColumn[] {
                        this.tablemd_AppControl.AppControlIDColumn}, new System.Data.DataColumn[] {
                        this.AttributeViewTable.AppControlIDColumn}, false);
            this.Relations.Add(this.relationmd_AppControl_ui_AttributeView);
            this.relationmd_Entity_ui_EntityView = new System.Data.DataRelation("md_Entity_ui_EntityView", new System.Data.DataColumn[] {
                        this.tablemd_Entity.EntityIDColumn}, new System.Data.DataColumn[] {
                        this.EntityViewTable.EntityIDColumn}, false);
            this.Relations.Add(this.relationmd_Entity_ui_EntityView);
            this.relationFK_UI_FOREI_FK1_FOREI_MD_KEYPR = new System.Data.DataRelation("FK_UI_FOREI_FK1_FOREI_MD_KEYPR", new System.Data.DataColumn[] {
                        this.tablemd_KeyProperty.KeyPropertyIDColumn}, new System.Data.DataColumn[] {
                        this.tableui_ForeignKey.KeyPropertyIDColumn}, false);
            this.Relations.Add(this.relationFK_UI_FOREI_FK1_FOREI_MD_KEYPR);
            // The two relations from entity views to the foreign key table differ only in their
            // child column. The one ending in 1 uses ChildEntityViewIDColumn and the other uses
            // EntityViewIDColumn, so child lookups must name the intended relation.
            this.relationFK_ui_EntityView_ui_ForeignKey1 = new System.Data.DataRelation("FK_ui_EntityView_ui_ForeignKey1", new System.Data.DataColumn[] {
                        this.EntityViewTable.EntityViewIDColumn}, new System.Data.DataColumn[] {
                        this.tableui_ForeignKey.ChildEntityViewIDColumn}, false);
            this.Relations.Add(this.relationFK_ui_EntityView_ui_ForeignKey1);
            this.relationFK_ui_EntityView_ui_ForeignKey = new System.Data.DataRelation("FK_ui_EntityView_ui_ForeignKey", new System.Data.DataColumn[] {
                        this.EntityViewTable.EntityViewIDColumn}, new System.Data.DataColumn[] {
                        this.tableui_ForeignKey.EntityViewIDColumn}, false);
            this.Relations.Add(this.relationFK_ui_EntityView_ui_ForeignKey);
            this.relationFK1_Command = new System.Data.DataRelation("FK1_Command", new System.Data.DataColumn[] {
                        this.table_CommandType.CommandTypeIDColumn}, new System.Data.DataColumn[] {
                        this.table_Command.CommandTypeIDColumn}, false);
            this.Relations.Add(this.relationFK1_Command);
            this.relationFK3_Command = new System.Data.DataRelation("FK3_Command", new System.Data.DataColumn[] {
                        this.tablemd_Entity.EntityIDColumn}, new System.Data.DataColumn[] {
                        this.table_Command.EntityIDColumn}, false);
            this.Relations.Add(this.relationFK3_Command);
            this.relationFK1_CommandAttribute = new System.Data.DataRelation("FK1_CommandAttribute", new System.Data.DataColumn[] {
                        this.tablemd_Attribute.AttributeIDColumn}, new System.Data.DataColumn[] {
                        this.table_CommandAttribute.AttributeIDColumn}, false);
            this.Relations.Add(this.relationFK1_CommandAttribute);
            this.relationFK1_CommandButton = new System.Data.DataRelation("FK1_CommandButton", new System.Data.DataColumn[] {
                        this.EntityViewTable.EntityViewIDColumn}, new System.Data.DataColumn[] {
                        this.table_CommandButton.EntityViewIDColumn}, false);
            this.Relations.Add(this.relationFK1_CommandButton);
            this.relationFK1_CommandEntityResult = new System.Data.DataRelation("FK1_CommandEntityResult", new System.Data.DataColumn[] {
                        this.tablemd_Entity.EntityIDColumn}, new System.Data.DataColumn[] {
                        this.tablemd_CommandEntityResult.EntityIDColumn}, false);
            this.Relations.Add(this.relationFK1_CommandEntityResult);
            this.relationFK2_CommandEntityResult = new System.Data.DataRelation("FK2_CommandEntityResult", new System.Data.DataColumn[] {
                        this.table_Command.CommandIDColumn}, new System.Data.DataColumn[] {
                        this.tablemd_CommandEntityResult.CommandIDColumn}, false);
            this.Relations.Add(this.relationFK2_CommandEntityResult);
            // The self relation lets a node's child rows and parent row be read directly, which is
            // how the tree can be walked in either direction.
            this.relationFK_ui_EntityViewTree_ui_EntityViewTree = new System.Data.DataRelation("FK_ui_EntityViewTree_ui_EntityViewTree", new System.Data.DataColumn[] {
                        this.tableui_EntityViewTree.EntityViewTreeIDColumn}, new System.Data.DataColumn[] {
                        this.tableui_EntityViewTree.ParentIDColumn}, false);
            this.Relations.Add(this.relationFK_ui_EntityViewTree_ui_EntityViewTree);
            // None of the relations from here to the end has a matching constraint in this method,
            // so they serve only for navigation. A child row may hold an ID with no parent row,
            // and GetParentRow then returns null for it. Deletes or key changes in the parent
            // leave such children untouched.
            this.relationFK_md_KeyPropertyType__md_KeyProperty = new System.Data.DataRelation("FK_md_KeyPropertyType__md_KeyProperty", new System.Data.DataColumn[] {
                        this.tablemd_KeyPropertyType.KeyPropertyTypeIDColumn}, new System.Data.DataColumn[] {
                        this.tablemd_KeyProperty.KeyPropertyTypeIDColumn}, false);
            this.Relations.Add(this.relationFK_md_KeyPropertyType__md_KeyProperty);
            // App control types are reached from both the column type and the control through
            // these two relations. Since nothing enforces them, a control type row can outlive
            // either parent.
            this.relationFK_md_AppColumnType__md_AppControlType = new System.Data.DataRelation("FK_md_AppColumnType__md_AppControlType", new System.Data.DataColumn[] {
                        this.tablemd_AppColumnType.AppColumnTypeIDColumn}, new System.Data.DataColumn[] {
                        this.tablemd_AppControlType.AppColumnTypeIDColumn}, false);
            this.Relations.Add(this.relationFK_md_AppColumnType__md_AppControlType);
            this.relationFK_md_AppControl__md_AppControlType = new System.Data.DataRelation("FK_md_AppControl__md_AppControlType", new System.Data.DataColumn[] {
                        this.tablemd_AppControl.AppControlIDColumn}, new System.Data.DataColumn[] {
                        this.tablemd_AppControlType.AppControlIDColumn}, false);
            this.Relations.Add(this.relationFK_md_AppControl__md_AppControlType);
            // Attribute views are grouped through AttributeViewGroupID, and groups belong to an
            // entity view through the relation that follows. Unlike attribute views themselves,
            // groups are not removed when their entity view is deleted.
            this.relationFK_md_AttributeViewGroup__ui_AttributeView = new System.Data.DataRelation("FK_md_AttributeViewGroup__ui_AttributeView", new System.Data.DataColumn[] {
                        this.AttributeViewGroupTable.AttributeViewGroupIDColumn}, new System.Data.DataColumn[] {
                        this.AttributeViewTable.AttributeViewGroupIDColumn}, false);
            this.Relations.Add(this.relationFK_md_AttributeViewGroup__ui_AttributeView);
            this.relationFK_MD_ATTRI_FK_UI_ENT_UI_ENTIT = new System.Data.DataRelation("FK_MD_ATTRI_FK_UI_ENT_UI_ENTIT", new System.Data.DataColumn[] {
                        this.EntityViewTable.EntityViewIDColumn}, new System.Data.DataColumn[] {
                        this.AttributeViewGroupTable.EntityViewIDColumn}, false);
            this.Relations.Add(this.relationFK_MD_ATTRI_FK_UI_ENT_UI_ENTIT);
            // Commands, command attributes and command buttons are joined here only for
            // navigation. A command's report, attributes and buttons are found through these
            // relations, but deleting a report or command does not cascade to them.
            this.relationFK2_Command = new System.Data.DataRelation("FK2_Command", new System.Data.DataColumn[] {
                        this.table_Report.ReportIDColumn}, new System.Data.DataColumn[] {
                        this.table_Command.ReportIDColumn}, false);
            this.Relations.Add(this.relationFK2_Command);
            this.relationFK2_CommandAttribute = new System.Data.DataRelation("FK2_CommandAttribute", new System.Data.DataColumn[] {
                        this.table_Command.CommandIDColumn}, new System.Data.DataColumn[] {
                        this.table_CommandAttribute.CommandIDColumn}, false);
            this.Relations.Add(this.relationFK2_CommandAttribute);
            this.relationFK2_CommandButton = new System.Data.DataRelation("FK2_CommandButton", new System.Data.DataColumn[] {
                        this.table_Command.CommandIDColumn}, new System.Data.DataColumn[] {
                        this.table_CommandButton.CommandIDColumn}, false);
            this.Relations.Add(this.relationFK2_CommandButton);
            // Command buttons form a tree through ParentIDColumn, like the entity view tree. With
            // no constraint, a ParentID that matches no button is accepted and simply yields no
            // parent row.
            this.relationFK3_CommandButton = new System.Data.DataRelation("FK3_CommandButton", new System.Data.DataColumn[] {
                        this.table_CommandButton.CommandButtonIDColumn}, new System.Data.DataColumn[] {
                        this.table_CommandButton.ParentIDColumn}, false);
            this.Relations.Add(this.relationFK3_CommandButton);
            // Applications lead to application areas, and areas lead to command button areas,
            // which also hang off command buttons. These three relations let code go from an
            // application to the buttons placed in its areas.
            this.relationFK__ui_Applic__Appli__7F2BE32F = new System.Data.DataRelation("FK__ui_Applic__Appli__7F2BE32F", new System.Data.DataColumn[] {
                        this.tablemd_Application.ApplicationIDColumn}, new System.Data.DataColumn[] {
                        this.tableui_ApplicationArea.ApplicationIDColumn}, false);
            this.Relations.Add(this.relationFK__ui_Applic__Appli__7F2BE32F);
            this.relationFK__ui_Comman__Appli__08B54D69 = new System.Data.DataRelation("FK__ui_Comman__Appli__08B54D69", new System.Data.DataColumn[] {
                        this.tableui_ApplicationArea.ApplicationAreaIDColumn}, new System.Data.DataColumn[] {
                        this.tableui_CommandButtonArea.ApplicationAreaIDColumn}, false);
            this.Relations.Add(this.relationFK__ui_Comman__Appli__08B54D69);
            this.relationui_CommandButton_ui_CommandButtonArea = new System.Data.DataRelation("ui_CommandButton_ui_CommandButtonArea", new System.Data.DataColumn[] {
                        this.table_CommandButton.CommandButtonIDColumn}, new System.Data.DataColumn[] {
                        this.tableui_CommandButtonArea.CommandButtonIDColumn}, false);
            this.Relations.Add(this.relationui_CommandButton_ui_CommandButtonArea);
            // The application database and application entity tables each join an application to a
            // database or entity through two relations. Getting an application's databases or
            // entities takes one step to the join rows and one step up to the other parent.
            this.relationmd_Database_md_ApplicationDataBase = new System.Data.DataRelation("md_Database_md_ApplicationDataBase", new System.Data.DataColumn[] {
                        this.tablemd_Database.DatabaseIDColumn}, new System.Data.DataColumn[] {
                        this.tablemd_ApplicationDataBase.DatabaseIDColumn}, false);
            this.Relations.Add(this.relationmd_Database_md_ApplicationDataBase);
            this.relationmd_Application_md_ApplicationDataBase = new System.Data.DataRelation("md_Application_md_ApplicationDataBase", new System.Data.DataColumn[] {
                        this.tablemd_Application.ApplicationIDColumn}, new System.Data.DataColumn[] {
                        this.tablemd_ApplicationDataBase.ApplicationIDColumn}, false);
            this.Relations.Add(this.relationmd_Application_md_ApplicationDataBase);
            this.relationmd_Application_md_ApplicationEntity = new System.Data.DataRelation("md_Application_md_ApplicationEntity", new System.Data.DataColumn[] {
                        this.tablemd_Application.ApplicationIDColumn}, new System.Data.DataColumn[] {
                        this.tablemd_ApplicationEntity.ApplicationIDColumn}, false);
            this.Relations.Add(this.relationmd_Application_md_ApplicationEntity);
            this.relationmd_Entity_md_ApplicationEntity = new System.Data.DataRelation("md_Entity_md_ApplicationEntity", new System.Data.DataColumn[] {
                        this.tablemd_Entity.EntityIDColumn}, new System.Data.DataColumn[] {
                        this.tablemd_ApplicationEntity.EntityIDColumn}, false);
            this.Relations.Add(this.relationmd_Entity_md_ApplicationEntity);
            // Users and groups meet in the user-in-group table through these two relations. Group
            // and user access to command buttons hang off the same user, group and command button
            // tables further down.
            this.relationFK__ac_UserIn__UserG__2739D489 = new System.Data.DataRelation("FK__ac_UserIn__UserG__2739D489", new System.Data.DataColumn[] {
                        this.tableac_Group.GroupIDColumn}, new System.Data.DataColumn[] {
                        this.tableac_UserInGroup.GroupIDColumn}, false);
            this.Relations.Add(this.relationFK__ac_UserIn__UserG__2739D489);
            this.relationFK__ac_UserIn__UserI__282DF8C2 = new System.Data.DataRelation("FK__ac_UserIn__UserI__282DF8C2", new System.Data.DataColumn[] {
                        this.tableac_User.UserIDColumn}, new System.Data.DataColumn[] {
                        this.tableac_UserInGroup.UserIDColumn}, false);
            this.Relations.Add(this.relationFK__ac_UserIn__UserI__282DF8C2);
            this.relationFK__ac_Comman__UserG__25518C17 = new System.Data.DataRelation("FK__ac_Comman__UserG__25518C17", new System.Data.DataColumn[] {
                        this.tableac_Group.GroupIDColumn}, new System.Data.DataColumn[] {
                        this.tableac_CommandButtonGroupAccess.GroupIDColumn}, false);
            this.Relations.Add(this.relationFK__ac_Comman__UserG__25518C17);
            this.relationac_User_ac_CommandButtonUserAccess = new System.Data.DataRelation("ac_User_ac_CommandButtonUserAccess", new System.Data.DataColumn[] {
                        this.tableac_User.UserIDColumn}, new System.Data.DataColumn[] {
                        this.tableac_CommandButtonUserAccess.UserIDColumn}, false);
            this.Relations.Add(this.relationac_User_ac_CommandButtonUserAccess);
            this.relationui_CommandButton_ac_CommandButtonGroupAccess = new System.Data.DataRelation("ui_CommandButton_ac_CommandButtonGroupAccess", new System.Data.DataColumn[] {
                        this.table_CommandButton.CommandButtonIDColumn}, new System.Data.DataColumn[] {
                        this.tableac_CommandButtonGroupAccess.CommandButtonIDColumn}, false);
            this.Relations.Add(this.relationui_CommandButton_ac_CommandButtonGroupAccess);
            // Groups nest through ParentIDColumn on the group table itself. As with the other
            // relations in this block, nothing here checks that a ParentID names an existing
            // group.
            this.relationac_Group_ac_Group = new System.Data.DataRelation("ac_Group_ac_Group", new System.Data.DataColumn[] {
                        this.tableac_Group.GroupIDColumn}, new System.Data.DataColumn[] {
                        this.tableac_Group.ParentIDColumn}, false);
            this.Relations.Add(this.relationac_Group_ac_Group);
            this.relationui_CommandButton_ac_CommandButtonUserAccess = new System.Data.DataRelation("ui_CommandButton_ac_CommandButtonUserAccess", new System.Data.DataColumn[] {
                        this.table_CommandButton.CommandButtonIDColumn}, new System.Data.DataColumn[] {
                        this.tableac_CommandButtonUserAccess.CommandButtonIDColumn}, false);
            this.Relations.Add(this.relationui_CommandButton_ac_CommandButtonUserAccess);
            // Language rows for command buttons are reached from the button through
            // CommandButtonIDColumn. Removing a button leaves them in place, since this link has
            // no constraint.
            this.relationui_CommandButton_lang_CommandButton = new System.Data.DataRelation("ui_CommandButton_lang_CommandButton", new System.Data.DataColumn[] {
                        this.table_CommandButton.CommandButtonIDColumn}, new System.Data.DataColumn[] {
                        this.tablelang_CommandButton.CommandButtonIDColumn}, false);
            this.Relations.Add(this.relationui_CommandButton_lang_CommandButton);
        }
    }
}

#pragma warning restore 1591
