<?xml version="1.0" encoding="utf-8"?>
<!--
  Манифест SCORM 2004 (imsmanifest.xml) по данным продукта (NorlavexScormData, dsStorage.xml):
  дерево узлов - пункты организации: группа - пункт с вложенными пунктами, остальные узлы - пункты-SCO
  (идентификатор Node_<NodeID>, ресурс - страница sco/<NodeID>.html). Вес узла - objectiveMeasureWeight,
  число замешиваемых подузлов группы - selectCount (их читают вычислители оценки 025 из DataModelCache пункта).
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns="http://www.imsglobal.org/xsd/imscp_v1p1"
                xmlns:adlcp="http://www.adlnet.org/xsd/adlcp_v1p3"
                xmlns:imsss="http://www.imsglobal.org/xsd/imsss">
  <xsl:output method="xml" indent="yes" encoding="utf-8" />

  <xsl:key name="children" match="/NorlavexScormData/Node" use="ParentNodeID" />
  <xsl:key name="type" match="/NorlavexScormData/NodeType" use="NodeTypeID" />

  <xsl:template match="/NorlavexScormData">
    <manifest identifier="MANIFEST_{TrainingProduct/TPID}" version="1">
      <metadata>
        <schema>ADL SCORM</schema>
        <schemaversion><xsl:value-of select="GenerateParam[ParamCodeName='ScormVersion']/ParamValue" /></schemaversion>
      </metadata>
      <organizations default="ORG_{TrainingProduct/TPID}">
        <organization identifier="ORG_{TrainingProduct/TPID}">
          <title><xsl:value-of select="TrainingProduct/TPNameNII" /></title>
          <xsl:apply-templates select="Node[not(ParentNodeID) or ParentNodeID='']">
            <xsl:sort select="OrderNumber" data-type="number" />
          </xsl:apply-templates>
        </organization>
      </organizations>
      <resources>
        <xsl:for-each select="Node[key('type', NodeTypeID)/TypeName != 'группа']">
          <resource identifier="RES_{NodeID}" type="webcontent" adlcp:scormType="sco" href="sco/{NodeID}.html">
            <file href="sco/{NodeID}.html" />
            <file href="sco/sco.js" />
            <file href="sco/sco.css" />
          </resource>
        </xsl:for-each>
      </resources>
    </manifest>
  </xsl:template>

  <xsl:template match="Node">
    <xsl:variable name="isGroup" select="key('type', NodeTypeID)/TypeName = 'группа'" />
    <item identifier="Node_{NodeID}">
      <xsl:if test="not($isGroup)">
        <xsl:attribute name="identifierref">RES_<xsl:value-of select="NodeID" /></xsl:attribute>
      </xsl:if>
      <title><xsl:value-of select="Caption" /></title>
      <xsl:apply-templates select="key('children', NodeID)">
        <xsl:sort select="OrderNumber" data-type="number" />
      </xsl:apply-templates>
      <imsss:sequencing>
        <xsl:if test="$isGroup and UsageCount &gt; 0">
          <imsss:randomizationControls selectCount="{UsageCount}" />
        </xsl:if>
        <xsl:if test="Weight &gt; 0">
          <imsss:rollupRules objectiveMeasureWeight="{Weight}" />
        </xsl:if>
      </imsss:sequencing>
    </item>
  </xsl:template>
</xsl:stylesheet>
